/*
 * Base for table rows: holds the row's path and owning table, and forwards a click to that table's
 * RowClicked.
 */
using UnityEngine;


public class UITableRow : UIContainer
{
	public float customHeight;
	public string cacheId;
	public UILabel title;
	public UILabel subtitle;
	public TextureQuad image;
	private UITablePanel.IndexPath rowIndexPath;
	private UITablePanel table;
	
	private void RowClicked()
	{
		Table.RowClicked(indexPath);
	}
	
	public UITablePanel.IndexPath indexPath
	{
		get
		{
			return rowIndexPath;
		}
		set
		{
			rowIndexPath = value;
		}
	}
	
	public UITablePanel Table
	{
		get
		{
			return table;
		}
		set
		{
			table = value;
		}
	}
}
