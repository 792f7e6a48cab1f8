/*
 * A serializable list of module entries with a stored count; LastIndex is an auto-property, which
 * Unity's serializer skips.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ModulePool
{
	public int Count;
	public List<ModulePoolItem> modules;

	public int LastIndex { get; set; }
}
