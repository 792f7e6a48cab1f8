using UnityEngine;

/// <summary>
/// Glow over a camera's image: a quad just past the near plane drawn with a material made from
/// glowQuadShader and the glow material; the glow is blurred iterations times with blurMaterial.
/// </summary>
public class GlowEffect : MonoBehaviour {
    public Shader glowQuadShader;
    public Material glowMaterial;
    public Material blurMaterial;
    public int iterations = 2;

    private GameObject glowQuad;

    public void Initialize() {
        if (this.glowQuad != null) {
            return;
        }
        Material quadMaterial = new Material(this.glowQuadShader);
        quadMaterial.CopyPropertiesFromMaterial(this.glowMaterial);

        this.glowQuad = new GameObject("GlowQuad");
        this.glowQuad.transform.parent = this.transform;
        this.glowQuad.transform.localPosition = new Vector3(0f, 0f, this.GetComponent<Camera>().nearClipPlane * 1.01f);
        this.glowQuad.transform.localRotation = Quaternion.identity;
        this.glowQuad.AddComponent<MeshRenderer>().sharedMaterial = quadMaterial;
    }
}
