using UnityEngine;


public class UITableRow : UIContainer
{
	public float customHeight;
	public string cacheId;
	public UILabel title;
	public UILabel subtitle;
	public TextureQuad image;
	private UITablePanel.IndexPath indexPathk__BackingField;
	private UITablePanel Tablek__BackingField;
	
	private void RowClicked()
	{
		// Table must be set, as UITablePanel.AddRows does, or this call fails on null.
		Table.RowClicked(indexPath);
	}
	
	public UITablePanel.IndexPath indexPath
	{
		get
		{
			return indexPathk__BackingField;
		}
		set
		{
			indexPathk__BackingField = value;
		}
	}
	
	public UITablePanel Table
	{
		get
		{
			return Tablek__BackingField;
		}
		set
		{
			Tablek__BackingField = value;
		}
	}
}
