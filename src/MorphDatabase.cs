/*
 * Stores morph animation files, each a named list of per-channel float curves.
 * MorphAnimationPlayer reads them by index, and GetMorph returns the first file with a matching
 * name, or null.
 */
using System.Collections.Generic;
using UnityEngine;

public class MorphDatabase : MonoBehaviour
{
	[HideInInspector]
	public string InputDirectory;
	
	[HideInInspector]
	public string InputDirectory2;
	
	public List<MorphFile> morphFiles;

	public MorphFile GetMorph(string name)
	{
		foreach (var morphfile in morphFiles)
		{
			if (morphfile.Name == name)
				return morphfile;
		}
		return null;
	}

	[System.Serializable]
	public class MorphFile
	{
		public string Name;
		public List<MegaBezFloatKeyControl> channelAnimations = new List<MegaBezFloatKeyControl>();
	}
}
