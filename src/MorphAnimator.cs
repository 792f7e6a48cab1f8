/*
 * Blends morph targets on the CPU. Start copies the source vertices, sizes channels and finds the
 * mesh. Each LateUpdate restores the vertices listed in sourceMapping, adds each target's offsets
 * scaled by its channel weight, and writes the array back to the mesh.
 */
using UnityEngine;

public class MorphAnimator : MonoBehaviour
{
	public MorphTargetsDatabase database;
	public float[] channels;
	
	Mesh mesh = null;
	Vector3 vertex;
	Vector3[] vertices;
	
	private void Initialize()
	{
		if (database != null)
		{
			// Channels already set in the inspector are kept; otherwise there is one channel per
			// target.
			if (channels == null || channels.Length == 0)
			{
				channels = new float[database.targets.Count];
			}
			
			if (vertices == null || vertices.Length == 0)
			{
				vertices = new Vector3[database.sourceVertices.Length];
				for (int i = 0 ; i < database.sourceVertices.Length ; ++i)
					vertices[i] = database.sourceVertices[i];
			}

			if (mesh == null)
			{
				SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
				if (skinnedMeshRenderer != null)
				{
					// A skinned renderer's sharedMesh is the shared asset, whereas MeshFilter.mesh
					// gives a per-object copy.
					mesh = skinnedMeshRenderer.sharedMesh;
				}
				else
				{
					var meshFilter = GetComponent<MeshFilter>();
					if (meshFilter != null)
						mesh = meshFilter.mesh;
					else
						return;
				}
				mesh.MarkDynamic();
			}
		}
	}
	
	private void LateUpdate()
	{
		// Only vertices in sourceMapping are reset, so it must include every vertex any target
		// moves; otherwise offsets would add up from frame to frame.
		for (int i = 0 ; i < database.sourceMapping.Length ; ++i)
		{
			int index = database.sourceMapping[i];
			vertices[index] = database.sourceVertices[index];
		}
		
		for (int i = 0 ; i < channels.Length ; ++i)
		{
			float f = channels[i];
			// Only positive weights apply; for example, a weight of 0.5 moves a vertex with offset
			// (0,2,0) by (0,1,0).
			if (f > 0.0f)
			{
				var target = database.targets[i];
				for (int j = 0 ; j < target.vertices.Length ; ++j)
				{
					var vert = target.vertices[j];
					var target_index = target.mapping[j];
					vertex = vertices[target_index];
					vertex.x += vert.x * f;
					vertex.y += vert.y * f;
					vertex.z += vert.z * f;
					vertices[target_index] = vertex;
				}
			}
		}
		
		mesh.vertices = vertices;
	}

	private void Start()
	{
		Initialize();
	}

}
