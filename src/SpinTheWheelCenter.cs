using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wheel's disc: one slice per slot, each a clone of a radially filled disc sprite showing
/// 1/slots of the circle, turned one slice further than the last and coloured in turn.
/// </summary>
public class SpinTheWheelCenter : MonoBehaviour
{
    /// <summary>
    /// Hidden template, rotated so that its filled part covers the slice of wheel item 0.
    /// </summary>
    public UISprite slicePrefab;
    public Color[] sliceColors = new Color[] { Color.white, Color.gray };

    private List<UISprite> slices = new List<UISprite>();

    public void UpdateMesh(int slots)
    {
        for (int i = 0; i < slices.Count; i++)
        {
            Destroy(slices[i].gameObject);
        }
        slices.Clear();
        float angle = 360f / slots;
        slicePrefab.gameObject.SetActive(true);
        for (int i = 0; i < slots; i++)
        {
            UISprite slice = (UISprite)Instantiate(slicePrefab);
            slice.transform.parent = slicePrefab.transform.parent;
            slice.transform.localPosition = slicePrefab.transform.localPosition;
            slice.transform.localScale = slicePrefab.transform.localScale;
            slice.transform.localRotation = slicePrefab.transform.localRotation * Quaternion.Euler(0, 0, angle * i);
            slice.fillAmount = 1f / slots;
            slice.color = sliceColors[i % sliceColors.Length];
            slices.Add(slice);
        }
        slicePrefab.gameObject.SetActive(false);
    }
}
