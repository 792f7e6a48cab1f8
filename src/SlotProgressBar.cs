using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of slots cloned from a template, the first Progress of them shown as filled. Every change
/// re-evaluates each slot and reports it through SlotBehaviour.
/// </summary>
public class SlotProgressBar : MonoBehaviour
{
    public delegate void SlotBehaviourDelegate(GameObject slot, bool active, int index);

    /// <summary>
    /// Template slot with a UISprite, kept hidden; clones are laid out centred, slotSpacing apart.
    /// </summary>
    public GameObject slotPrefab;
    public float slotSpacing = 30f;
    public string activeSprite;
    public string inactiveSprite;

    public SlotBehaviourDelegate SlotBehaviour;

    private List<GameObject> slots = new List<GameObject>();
    private int progress;

    public int Progress
    {
        get { return progress; }
        set
        {
            progress = value;
            UpdateSlots();
        }
    }

    /// <summary>
    /// Slots are only rebuilt when the count changes.
    /// </summary>
    public int SlotCount
    {
        get { return slots.Count; }
        set
        {
            if (value == slots.Count)
            {
                return;
            }
            for (int i = 0; i < slots.Count; i++)
            {
                Destroy(slots[i]);
            }
            slots.Clear();
            slotPrefab.SetActive(true);
            for (int i = 0; i < value; i++)
            {
                GameObject slot = (GameObject)Instantiate(slotPrefab);
                slot.transform.parent = slotPrefab.transform.parent;
                slot.transform.localRotation = Quaternion.identity;
                slot.transform.localScale = slotPrefab.transform.localScale;
                slot.transform.localPosition = slotPrefab.transform.localPosition + new Vector3((i - (value - 1) * 0.5f) * slotSpacing, 0f, 0f);
                slots.Add(slot);
            }
            slotPrefab.SetActive(false);
            UpdateSlots();
        }
    }

    private void UpdateSlots()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            bool active = i < progress;
            slots[i].GetComponent<UISprite>().spriteName = active ? activeSprite : inactiveSprite;
            if (SlotBehaviour != null)
            {
                SlotBehaviour(slots[i], active, i);
            }
        }
    }
}
