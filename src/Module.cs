/*
 * Serializable data for one module: ID, name, hash, start and end anchors, bounds, static meshes
 * and its serialized game elements.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Module
{
	public string ID;
	public string Name;
	public string Hash;
	
	public Vector3 startAnchor;
	public Vector3 endAnchor;
	public Bounds bounds;
	
	public Mesh[] staticMeshes;
	
	public List<SerializedGameElement> elements = new List<SerializedGameElement>();
}
