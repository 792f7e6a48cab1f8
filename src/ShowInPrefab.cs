/*
 * Attribute with a ShowInInspector flag that defaults to true.
 */
using System;

public class ShowInPrefab : Attribute
{
	public bool ShowInInspector;
	public ShowInPrefab()
	{
		ShowInInspector = true;
	}

	public ShowInPrefab(bool showInInspector)
	{
		ShowInInspector = showInInspector;
	}
}
