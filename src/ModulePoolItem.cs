/*
 * A serializable wrapper holding one module name, used as the entry type of ModulePool.
 */
using System;

[Serializable]
public class ModulePoolItem
{
	public string module;
}
