/*
 * Keeps an axis-aligned box in the object's local space, lets each face be moved on its own
 * through the min and max properties, and reports the box corners in world space. It also draws
 * the box as a scene gizmo, transparent when unselected and shaded with a white outline when
 * selected. The public draw methods let other components trigger the same drawing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Boundable : MonoBehaviour
{
	public Bounds Bounds;

	public bool MovePivot;

	public bool KeepAspect;

	/// <summary>
	/// Defaults to the middle of the box on each axis.
	/// </summary>
	public Vector3 pivotPosition = new Vector3(0.5f, 0.5f, 0.5f);

	[ShowInPrefab(false)]
	public float MaxX
	{
		get
		{
			return this.Bounds.max.x;
		}
		set
		{
			// Bounds.max returns a copy, so the axis is changed on a local and written back.
			// Setting max keeps min fixed and recomputes center and size: with min (0,0,0) and max
			// (2,2,2), MaxX = 4 gives center.x 2 and size.x 4.
			Vector3 max = this.Bounds.max;
			max.x = value;
			this.Bounds.max = max;
		}
	}

	[ShowInPrefab(false)]
	public float MaxY
	{
		get
		{
			return this.Bounds.max.y;
		}
		set
		{
			Vector3 max = this.Bounds.max;
			max.y = value;
			this.Bounds.max = max;
		}
	}

	[ShowInPrefab(false)]
	public float MaxZ
	{
		get
		{
			return this.Bounds.max.z;
		}
		set
		{
			Vector3 max = this.Bounds.max;
			max.z = value;
			this.Bounds.max = max;
		}
	}

	[ShowInPrefab(false)]
	public float MinX
	{
		get
		{
			return this.Bounds.min.x;
		}
		set
		{
			Vector3 min = this.Bounds.min;
			min.x = value;
			this.Bounds.min = min;
		}
	}

	[ShowInPrefab(false)]
	public float MinY
	{
		get
		{
			return this.Bounds.min.y;
		}
		set
		{
			Vector3 min = this.Bounds.min;
			min.y = value;
			this.Bounds.min = min;
		}
	}

	[ShowInPrefab(false)]
	public float MinZ
	{
		get
		{
			return this.Bounds.min.z;
		}
		set
		{
			Vector3 min = this.Bounds.min;
			min.z = value;
			this.Bounds.min = min;
		}
	}

	public Vector3 WorldMax
	{
		get
		{
			// TransformPoint applies position, rotation and scale, so under rotation this corner
			// need not hold the largest world coordinates.
			return base.transform.TransformPoint(this.Bounds.max);
		}
	}

	public Vector3 WorldMin
	{
		get
		{
			return base.transform.TransformPoint(this.Bounds.min);
		}
	}

	public void DrawGizmos()
	{
		this.OnDrawGizmos();
	}

	public void DrawGizmosSelected()
	{
		this.OnDrawGizmosSelected();
	}

	private void OnDrawGizmos()
	{
		// The matrix makes the local-space Bounds draw where the object is; resetting it
		// afterwards keeps later gizmo drawing unaffected.
		Gizmos.matrix = base.transform.localToWorldMatrix;
		// Zero alpha hides the cube, but as a gizmo drawn in OnDrawGizmos it can still be clicked
		// to pick the object in the Scene view.
		Gizmos.color = new Color(0f, 0f, 0f, 0f);
		Gizmos.DrawCube(this.Bounds.center, this.Bounds.size);
		Gizmos.matrix = Matrix4x4.identity;
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.matrix = base.transform.localToWorldMatrix;
		Gizmos.color = new Color(0f, 0f, 0f, 0.2f);
		Gizmos.DrawCube(this.Bounds.center, this.Bounds.size);
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(this.Bounds.center, this.Bounds.size);
		Gizmos.matrix = Matrix4x4.identity;
	}
}
