/*
 * Holds one layer's module editor UI state: selection, scroll position and the unfolded state of
 * nodes, keyed by node path. ToPersisted and Apply convert this state to and from a PersistedLayer
 * for saving.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModuleLayer
{
	public string name;
	public GameObject prefab;
	public ModuleNode selectedModule;
	public ModuleNode previousSelectedModule;
	public Dictionary<string, bool> foldOuts = new Dictionary<string,bool>();
	public Vector2 scrollPosition;
	public string matchPattern;
	public ModuleNode clickedNode;
	public bool applyClicked;
	public bool prefabIsChanged;

	/// <summary>
	/// The selection is restored only for a non-empty stored name, found by prefabFile. Every
	/// stored foldout comes back as true, because ToPersisted stores only unfolded nodes.
	/// </summary>
	public void Apply(PersistedLayer layer, ModuleNode root)
	{
		if (!string.IsNullOrEmpty(layer.selectedModule))
			selectedModule = root.FindNode(layer.selectedModule);
		
		this.scrollPosition = new Vector2(layer.scrollX, layer.scrollY);
		
		this.foldOuts.Clear();
		foreach (var f in layer.foldOuts)
			this.foldOuts[f.Key] = true;		
	}

	public bool IsUnfolded(ModuleNode node)
	{
		// A node that was never toggled counts as folded.
		if (!foldOuts.ContainsKey(node.path))
			return false;
		return foldOuts[node.path];
	}
	
	public void SetUnfolded(ModuleNode node, bool unfolded)
	{
		this.foldOuts[node.path] = unfolded;
	}

	public PersistedLayer ToPersisted(int index)
	{
		PersistedLayer persisted = new PersistedLayer();
		persisted.index = index;
		// Stores prefabFile rather than path, matching the FindNode lookup in Apply; an empty
		// string means no selection.
		persisted.selectedModule = selectedModule != null ? selectedModule.prefabFile : string.Empty;
		persisted.foldOuts = new Dictionary<string, int>();
		foreach (var fo in this.foldOuts)
			if (fo.Value)
				persisted.foldOuts.Add(fo.Key, 1);
		persisted.scrollX = this.scrollPosition.x;
		persisted.scrollY = this.scrollPosition.y;
		return persisted;
	}
}
