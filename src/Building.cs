/*
 * Building element whose gizmos and saved bounds come from its Boundable. After prefab creation it
 * moves Pivot to the top-center of the bounds and scales it to the bounds size; Load only sets the
 * bounds and does not reposition Pivot.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Building : GameElementTraits
{
	public Boundable boundable;

	public Transform Pivot;

	protected override void GameEntered(Game game, int moduleIndex)
	{
	}

	public override void HandleDrawGizmo()
	{
		this.boundable.DrawGizmos();
	}

	public override void HandleDrawGizmoSelected()
	{
		this.boundable.DrawGizmosSelected();
	}

	public override void Load(SerializerHelper serializer)
	{
		this.boundable.Bounds = serializer.LoadBounds();
	}

	public override void PrefabCreated()
	{
		this.Refresh();
	}

	private void Refresh()
	{
		Vector3 center = this.boundable.Bounds.center;
		// Bounds with center (1,2,3) and size (2,4,6) have max.y 4, giving Pivot position (1,4,3)
		// and scale (2,4,6).
		this.Pivot.transform.localPosition = new Vector3(center.x, this.boundable.Bounds.max.y, center.z);
		this.Pivot.localScale = this.boundable.Bounds.size;
	}
}
