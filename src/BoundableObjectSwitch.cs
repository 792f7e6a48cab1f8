/*
 * Shows one group of alternative objects for a resizable element and, within that group, only the
 * objects whose width range fits the Boundable's current X size. The chosen group index is saved
 * and loaded through the serializer. Load writes the field without refreshing, so Refresh must run
 * afterwards for the objects to match. Awake finds the Boundable on the same object if none is
 * assigned and sets its MovePivot.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class BoundableObjectSwitch : MonoBehaviour, IGameElementHelper
{
	public BoundableObjectSwitch.PivotSwitch[] pivots;

	public Boundable boundable;

	private int selectedSwitch = 0;

	[ShowInPrefab(false)]
	public int SelectedSwitch
	{
		get
		{
			return this.selectedSwitch;
		}
		set
		{
			// Refreshes only on a real change, so assigning the same index does nothing.
			if (value != this.selectedSwitch)
			{
				this.selectedSwitch = value;
				this.Refresh();
			}
		}
	}

	private void Awake()
	{
		if (this.boundable == null)
		{
			this.boundable = base.GetComponent<Boundable>();
		}
		if (this.boundable != null)
		{
			this.boundable.MovePivot = true;
		}
	}

	public void Load(SerializerHelper serializer)
	{
		this.selectedSwitch = serializer.LoadInt();
	}

	public void Refresh()
	{
		if (this.pivots != null)
		{
			float width = this.boundable.Bounds.size.x;
			// Out-of-range indices are clamped rather than rejected: with 3 groups, -2 selects 0
			// and 5 selects 2. An empty array leaves the loop with nothing to do.
			int index = (this.selectedSwitch >= 0) ? this.selectedSwitch : 0;
			if (index >= this.pivots.Length)
			{
				index = this.pivots.Length - 1;
			}
			for (int i = 0; i < this.pivots.Length; i++)
			{
				this.pivots[i].SetActive(i == index, width);
			}
		}
	}

	public void Save(SerializerHelper serializer)
	{
		serializer.Save(this.selectedSwitch);
	}

	[Serializable]
	public class PivotSwitch
	{
		public string name;

		public BoundableObjectSwitch.Switch[] switches;

		public void SetActive(bool active, float width)
		{
			if (!active)
			{
				for (int i = 0; i < this.switches.Length; i++)
				{
					this.switches[i].gameObject.SetActive(false);
				}
			}
			else
			{
				for (int j = 0; j < this.switches.Length; j++)
				{
					// The minimum is inclusive and the maximum exclusive, so ranges [0,2) and
					// [2,4) never both show at width 2.
					this.switches[j].gameObject.SetActive(width >= this.switches[j].minWidth && width < this.switches[j].maxWidth);
				}
			}
		}
	}

	[Serializable]
	public class Switch
	{
		public float minWidth;

		public float maxWidth;

		public GameObject gameObject;
	}
}
