using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character model: its animation player, board pivot, shadow and outfit. Motion of the animated
/// root is taken off the root and reported through Moved; in a run the shadow lies on the ground
/// under the player.
/// </summary>
public class GamePlayerSkin : MonoBehaviour
{
    public AnimationPlayer animationPlayer;
    public CharacterType characterType;
    public Transform Shadow;
    public Transform boardPivot;
    /// <summary>The animated root bone; may be left empty when the animations carry no root motion.</summary>
    public Transform root;

    public Action<GamePlayerSkin, Vector3> Moved;

    private Vector3 rootRest;
    private Vector3 shadowRest;
    private List<GameObject> outfitProps = new List<GameObject>();

    public bool DynamicShadow { get; set; }
    public float GroundHeight { get; set; }

    void Awake()
    {
        shadowRest = Shadow.localPosition;
        if (root != null)
            rootRest = root.localPosition;
    }

    public void GameStarted()
    {
        DynamicShadow = true;
    }

    public void MenuStarted()
    {
        DynamicShadow = false;
        Shadow.gameObject.SetActive(true);
        Shadow.localPosition = shadowRest;
    }

    public void ForceLateUpdate()
    {
        LateUpdate();
    }

    void LateUpdate()
    {
        if (root != null && root.localPosition != rootRest && Time.deltaTime > 0.0f)
        {
            Vector3 motion = root.parent.TransformDirection(root.localPosition - rootRest);
            root.localPosition = rootRest;
            if (Moved != null)
                Moved(this, motion / Time.deltaTime);
        }

        // Over a gap there is no ground to lay the shadow on.
        if (DynamicShadow)
        {
            Shadow.gameObject.SetActive(GroundHeight > float.MinValue);
            Shadow.position = new Vector3(transform.position.x, GroundHeight + shadowRest.y, transform.position.z);
        }
    }

    public void LoadAnimations(string databaseType)
    {
        animationPlayer.LoadMenuAnimations(databaseType);
    }

    /// <summary>
    /// Textures the materials from "Outfits/Visual" (additional materials "Outfits/Visual_ID") and
    /// replaces the props with the outfit's, each on its bone.
    /// </summary>
    public void ApplyOutfit(CharacterDefinition.Outfit outfit)
    {
        MaterialCollection materialCollection = GetComponent<MaterialCollection>();
        Texture2D texture = Resources.Load<Texture2D>("Outfits/" + outfit.Visual);
        for (int i = 0; i < materialCollection.Materials.Length; i++)
            materialCollection.Materials[i].mainTexture = texture;
        if (materialCollection.additionalMaterials != null)
        {
            for (int i = 0; i < materialCollection.additionalMaterials.Length; i++)
            {
                Texture2D additional = Resources.Load<Texture2D>("Outfits/" + outfit.Visual + "_" + materialCollection.additionalMaterials[i].ID);
                for (int j = 0; j < materialCollection.additionalMaterials[i].Materials.Length; j++)
                    materialCollection.additionalMaterials[i].Materials[j].mainTexture = additional;
            }
        }

        for (int i = 0; i < outfitProps.Count; i++)
            Destroy(outfitProps[i]);
        outfitProps.Clear();
        string[] propNames = OutfitPropDatabase.GetDatabase().GetOutfitProps(outfit.Visual);
        if (propNames != null)
        {
            for (int i = 0; i < propNames.Length; i++)
            {
                GameObject prop = (GameObject)Instantiate(Resources.Load<GameObject>("OutfitProps/" + propNames[i]));
                prop.transform.parent = FindBone(transform, prop.GetComponent<OutfitProp>().BoneAttach);
                prop.transform.localPosition = Vector3.zero;
                prop.transform.localRotation = Quaternion.identity;
                prop.transform.localScale = Vector3.one;
                NGUITools.SetLayer(prop, prop.transform.parent.gameObject.layer);
                outfitProps.Add(prop);
            }
        }
    }

    static Transform FindBone(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
                return child;
            Transform found = FindBone(child, name);
            if (found != null)
                return found;
        }
        return null;
    }
}
