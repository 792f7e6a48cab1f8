/*
 * Game element whose bounds are loaded from serialized data and drawn as gizmos through its
 * Boundable. When it is created as a prefab, the pivot is moved to the bounds center and scaled to
 * the bounds size.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Background : GameElementTraits
{
	public Boundable boundable;
	public Transform Pivot;
		
	protected override void GameEntered(Game game, int moduleIndex)
	{
	}

    public override void HandleDrawGizmo()
	{
        boundable.DrawGizmos();
    }

    public override void HandleDrawGizmoSelected()
	{
    	boundable.DrawGizmosSelected();
    }

    public override void Load(SerializerHelper serializer)
	{
		boundable.Bounds = serializer.LoadBounds();
    }

	public override void PrefabCreated()
	{
		Refresh();
	}

	private void Refresh()
	{
		if (Pivot != null)
		{
			Pivot.transform.localPosition = boundable.Bounds.center;
			Pivot.localScale = boundable.Bounds.size;
		}
	}
}
