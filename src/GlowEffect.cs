using UnityEngine;

/// <summary>
/// Glow over a camera's image: a quad just past the near plane drawn with a material made from
/// glowQuadShader and the glow material. The blur settings are kept for the renderer, which this
/// headless build has not.
/// </summary>
public class GlowEffect : MonoBehaviour
{
    public Shader glowQuadShader;
    public Material glowMaterial;
    public Material blurMaterial;
    public int iterations = 2;

    public void Initialize()
    {
        Material quadMaterial = new Material(this.glowQuadShader);
        quadMaterial.CopyPropertiesFromMaterial(this.glowMaterial);

        GameObject glowQuad = new GameObject("GlowQuad");
        glowQuad.transform.parent = this.transform;
        glowQuad.transform.localPosition = new Vector3(0f, 0f, this.GetComponent<Camera>().nearClipPlane * 1.01f);
        glowQuad.transform.localRotation = Quaternion.identity;
        glowQuad.AddComponent<MeshRenderer>().sharedMaterial = quadMaterial;
    }
}
