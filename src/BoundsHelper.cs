/*
 * Computes world-space bounding boxes for object hierarchies from their renderers, and optionally
 * colliders, and draws a box as debug lines. GetBoundsFromGameObject keeps only enabled,
 * non-degenerate mesh renderers and colliders, and lets the first one replace its seed box.
 * GetCompleteBounds seeds a box at the average renderer center, then grows it over every renderer
 * in the hierarchy through a recursive walk. Renderer.bounds and Collider.bounds are world-space
 * boxes, so results are world-space.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BoundsHelper
{
	private static void AddBounds(Transform root, ref Bounds bounds)
	{
		// Recursion visits the root and every descendant, active or not, and includes renderers of
		// any type whether enabled or not.
		if (root.GetComponent<Renderer>() != null)
		{
			bounds.Encapsulate(root.GetComponent<Renderer>().bounds);
		}
		foreach (Transform child in root)
		{
			BoundsHelper.AddBounds(child, ref bounds);
		}
	}

	private static void AddCenter(Transform root, ref Vector3 center, ref int amount)
	{
		if (root.GetComponent<Renderer>() != null)
		{
			// Sums the centers and counts them so the caller can average.
			center += root.GetComponent<Renderer>().bounds.center;
			amount++;
		}
		foreach (Transform child in root)
		{
			BoundsHelper.AddCenter(child, ref center, ref amount);
		}
	}

	public static void DrawBounds(Bounds b, Color c, float duration)
	{
		// Draws the 12 edges: four around the min-z face, four around the max-z face, then four
		// joining them.
		Vector3 min = b.min;
		Vector3 max = b.max;
		Debug.DrawLine(new Vector3(min.x, min.y, min.z), new Vector3(max.x, min.y, min.z), c, duration);
		Debug.DrawLine(new Vector3(max.x, min.y, min.z), new Vector3(max.x, max.y, min.z), c, duration);
		Debug.DrawLine(new Vector3(max.x, max.y, min.z), new Vector3(min.x, max.y, min.z), c, duration);
		Debug.DrawLine(new Vector3(min.x, max.y, min.z), new Vector3(min.x, min.y, min.z), c, duration);
		Debug.DrawLine(new Vector3(min.x, min.y, max.z), new Vector3(max.x, min.y, max.z), c, duration);
		Debug.DrawLine(new Vector3(max.x, min.y, max.z), new Vector3(max.x, max.y, max.z), c, duration);
		Debug.DrawLine(new Vector3(max.x, max.y, max.z), new Vector3(min.x, max.y, max.z), c, duration);
		Debug.DrawLine(new Vector3(min.x, max.y, max.z), new Vector3(min.x, min.y, max.z), c, duration);
		Debug.DrawLine(new Vector3(min.x, min.y, min.z), new Vector3(min.x, min.y, max.z), c, duration);
		Debug.DrawLine(new Vector3(max.x, min.y, min.z), new Vector3(max.x, min.y, max.z), c, duration);
		Debug.DrawLine(new Vector3(min.x, max.y, min.z), new Vector3(min.x, max.y, max.z), c, duration);
		Debug.DrawLine(new Vector3(max.x, max.y, min.z), new Vector3(max.x, max.y, max.z), c, duration);
	}

	private static void FindBounds(Transform transform, ref Bounds bounds)
	{
		if (transform.GetComponent<Renderer>() != null)
		{
			bounds.Encapsulate(transform.GetComponent<Renderer>().bounds);
		}
		foreach (Transform child in transform)
		{
			BoundsHelper.FindBounds(child, ref bounds);
		}
	}

	public static Bounds GetBoundsFromGameObject(bool includeColliders, params GameObject[] gos)
	{
		List<Renderer> renderers = new List<Renderer>();
		for (int i = 0; i < gos.Length; i++)
		{
			// Inactive children are included; below only the renderer's own enabled flag is
			// checked.
			renderers.AddRange(gos[i].GetComponentsInChildren<Renderer>(true));
		}
		// gos must hold at least one object because gos[0] is read. This zero-size box at its
		// position is returned when nothing qualifies.
		Bounds result = new Bounds(gos[0].transform.position, Vector3.zero);
		bool isFirst = true;
		for (int j = 0; j < renderers.Count; j++)
		{
			// Only MeshRenderer counts, so skinned, sprite or particle renderers add nothing.
			if (renderers[j] is MeshRenderer && renderers[j].enabled)
			{
				Vector3 size = renderers[j].bounds.size;
				// Skips a box only when all three sizes are about zero; a box flat on one axis
				// still counts.
				if (!Mathf.Approximately(size.x, 0f) || !Mathf.Approximately(size.y, 0f) || !Mathf.Approximately(size.z, 0f))
				{
					// The first qualifying box replaces the seed instead of being encapsulated, so
					// the result is not stretched to gos[0]'s position.
					if (isFirst)
					{
						isFirst = false;
						result = renderers[j].bounds;
					}
					else
					{
						result.Encapsulate(renderers[j].bounds);
					}
				}
			}
		}
		if (includeColliders)
		{
			List<Collider> colliders = new List<Collider>();
			for (int k = 0; k < gos.Length; k++)
			{
				colliders.AddRange(gos[k].GetComponentsInChildren<Collider>(true));
			}
			for (int l = 0; l < colliders.Count; l++)
			{
				if (colliders[l].enabled)
				{
					Vector3 size = colliders[l].bounds.size;
					if (!Mathf.Approximately(size.x, 0f) || !Mathf.Approximately(size.y, 0f) || !Mathf.Approximately(size.z, 0f))
					{
						// isFirst is shared with the renderer pass, so a collider replaces the
						// seed only when no renderer qualified.
						if (isFirst)
						{
							isFirst = false;
							result = colliders[l].bounds;
						}
						else
						{
							result.Encapsulate(colliders[l].bounds);
						}
					}
				}
			}
		}
		return result;
	}

	public static Bounds GetCompleteBounds(GameObject go)
	{
		Vector3 center = Vector3.zero;
		int amount = 0;
		BoundsHelper.AddCenter(go.transform, ref center, ref amount);
		// Without renderers the bounds stay empty at the origin.
		if (amount > 0)
		{
			// Mean of renderer centers: centers (0,0,0) and (4,0,0) give (2,0,0).
			center /= amount;
		}
		Bounds result = new Bounds(center, Vector3.zero);
		// The mean center lies inside the union of the renderer boxes, so the seed point adds no
		// extra volume.
		BoundsHelper.AddBounds(go.transform, ref result);
		return result;
	}
}
