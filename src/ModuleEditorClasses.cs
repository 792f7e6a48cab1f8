/*
 * Saves and restores the module editor window's state, one entry per module layer, as a single
 * JSON string under one PlayerPrefs key. Save turns each layer into a persisted form keyed by its
 * list index, then converts the result to a hashtable and then to JSON. Load reverses these steps
 * and applies each stored layer back onto the layer at the same index, finding its selected module
 * under the given root node.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ModuleEditorClasses 
{
	private static string playerPrefsKey = "ModulePrefabWindowPlayerPrefs";
	
	private static PersistedState CreatePersistedState(List<ModuleLayer> layers, WindowModuleState windowModuleState)
	{
		PersistedState persistedState = new PersistedState();
		persistedState.layers = new List<PersistedLayer>();
		for (int i = 0; i < layers.Count; i++)
			persistedState.layers.Add(layers[i].ToPersisted(i));
		persistedState.state = windowModuleState;
		return persistedState;
	}
	
	public static WindowModuleState Load(List<ModuleLayer> layers, ModuleNode root)
	{
		if (PlayerPrefs.HasKey(playerPrefsKey))
		{
			string json = PlayerPrefs.GetString(playerPrefsKey);
			if (json != null && json.Length > 0)
			{
				var hashtable = MyMiniJsonExtensions.hashtableFromJson(json);
				var state = JsonSerializer.HashtableToObject<PersistedState>(hashtable);
				// Layers are matched by list position only, so reordering the layer list between a
				// save and a load gives a layer another layer's selection and foldouts; a layer
				// for which GetLayer returns null is left unchanged.
				for (int i = 0; i < layers.Count; i++)
				{
					PersistedLayer persistedLayer = state.GetLayer(i);
					if (persistedLayer != null)
						layers[i].Apply(persistedLayer, root);
				}
				return state.state;
			}
		}
		// Null is returned when the key is missing or holds an empty string; no layer is changed
		// in that case.
		return null;
	}
	
	public static void Save(List<ModuleLayer> layers, WindowModuleState windowModuleState)
	{
		var state = CreatePersistedState(layers, windowModuleState);
		var hashTable = JsonSerializer.ObjectToHashtable(state);
		var json = MyMiniJsonExtensions.toJson(hashTable);

		PlayerPrefs.SetString(playerPrefsKey, json);
		PlayerPrefs.Save();
	}
}
