/*
 * A tree node for browsing module prefabs. FindNode searches depth-first, checking itself and then
 * each child in order, and returns the first node whose prefabFile equals the argument, or null.
 */
using System.Collections.Generic;

public class ModuleNode
{
	public string name;
	public string prefabFile;
	public string path;
	public ModuleNode parent;
	public List<ModuleNode> children = new List<ModuleNode>();
	public List<string> filesInHierarchy = new List<string>();
	public bool containFiles;
	
	public ModuleNode FindNode(string path)
	{
		if (this.prefabFile == path)
			return this;
		for (int i = 0 ; i < children.Count ; ++i)
		{
			var result = children[i].FindNode(path);
			if (result != null)
				return result;
		}
		return null;
	}

	/// <summary>
	/// A delegate field that stays null until something assigns it.
	/// </summary>
	public ShouldBeDrawnDelegate ShouldBeDrawn;

	public delegate bool ShouldBeDrawnDelegate(ModuleNode node);
}
