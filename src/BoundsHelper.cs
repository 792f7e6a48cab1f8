using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class BoundsHelper
{
	private static void AddBounds(Transform root, ref Bounds bounds)
	{
		if (root.GetComponent<Renderer>() != null)
		{
			bounds.Encapsulate(root.GetComponent<Renderer>().bounds);
		}
		IEnumerator enumerator = root.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				object obj = enumerator.Current;
				Transform root2 = (Transform)obj;
				BoundsHelper.AddBounds(root2, ref bounds);
			}
		}
		finally
		{
			IDisposable disposable;
			if ((disposable = (enumerator as IDisposable)) != null)
			{
				disposable.Dispose();
			}
		}
	}

	private static void AddCenter(Transform root, ref Vector3 center, ref int amount)
	{
		if (root.GetComponent<Renderer>() != null)
		{
			center += root.GetComponent<Renderer>().bounds.center;
			amount++;
		}
		IEnumerator enumerator = root.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				object obj = enumerator.Current;
				Transform root2 = (Transform)obj;
				BoundsHelper.AddCenter(root2, ref center, ref amount);
			}
		}
		finally
		{
			IDisposable disposable;
			if ((disposable = (enumerator as IDisposable)) != null)
			{
				disposable.Dispose();
			}
		}
	}

	public static void DrawBounds(Bounds b, Color c, float duration)
	{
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
		IEnumerator enumerator = transform.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				object obj = enumerator.Current;
				Transform transform2 = (Transform)obj;
				BoundsHelper.FindBounds(transform2, ref bounds);
			}
		}
		finally
		{
			IDisposable disposable;
			if ((disposable = (enumerator as IDisposable)) != null)
			{
				disposable.Dispose();
			}
		}
	}

	public static Bounds GetBoundsFromGameObject(bool includeColliders, params GameObject[] gos)
	{
		List<Renderer> list = new List<Renderer>();
		for (int i = 0; i < gos.Length; i++)
		{
			list.AddRange(gos[i].GetComponentsInChildren<Renderer>(true));
		}
		Bounds result = new Bounds(gos[0].transform.position, Vector3.zero);
		bool flag = true;
		for (int j = 0; j < list.Count; j++)
		{
			// Only enabled MeshRenderers count, so skinned and particle renderers are left out; a
			// size near zero on all three axes is skipped so a point does not drag the box toward
			// it.
			if (list[j] is MeshRenderer && list[j].enabled)
			{
				Vector3 size = list[j].bounds.size;
				if (!Mathf.Approximately(size.x, 0f) || !Mathf.Approximately(size.y, 0f) || !Mathf.Approximately(size.z, 0f))
				{
					if (flag)
					{
						flag = false;
						result = list[j].bounds;
					}
					else
					{
						result.Encapsulate(list[j].bounds);
					}
				}
			}
		}
		if (includeColliders)
		{
			List<Collider> list2 = new List<Collider>();
			for (int k = 0; k < gos.Length; k++)
			{
				list2.AddRange(gos[k].GetComponentsInChildren<Collider>(true));
			}
			for (int l = 0; l < list2.Count; l++)
			{
				if (list2[l].enabled)
				{
					Vector3 size2 = list2[l].bounds.size;
					if (!Mathf.Approximately(size2.x, 0f) || !Mathf.Approximately(size2.y, 0f) || !Mathf.Approximately(size2.z, 0f))
					{
						if (flag)
						{
							flag = false;
							result = list2[l].bounds;
						}
						else
						{
							result.Encapsulate(list2[l].bounds);
						}
					}
				}
			}
		}
		return result;
	}

	public static Bounds GetCompleteBounds(GameObject go)
	{
		Vector3 vector = Vector3.zero;
		int amount = 0;
		BoundsHelper.AddCenter(go.transform, ref vector, ref amount);
		// Without renderers the bounds stay empty at the origin.
		if (amount > 0)
		{
			vector /= (float)amount;
		}
		Bounds result = new Bounds(vector, Vector3.zero);
		BoundsHelper.AddBounds(go.transform, ref result);
		return result;
	}
}
