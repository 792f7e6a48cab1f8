/*
 * Pull-to-refresh row that the table panels place above their content. Its State setter shows the
 * spinner only while refreshing, shows the arrow only while the list is being pulled, and sets the
 * matching label. Update turns the arrow toward 180 degrees while armed and back to 0 otherwise.
 */
using UnityEngine;


public class UITableRefreshRow : UITableRow
{
	public UISprite arrow;
	public UISprite indicator;
	public UILabel label;
	private UITableRefreshRow.VisualState state;
	private float zrotate;
	
	private void Start()
	{
		if (Application.isPlaying)
		{
			State = UITableRefreshRow.VisualState.None;
		}
	}
	
	private void Update()
	{
		if (Application.isPlaying)
		{
			var rotate = state != UITableRefreshRow.VisualState.DragReady ? 0.0f : 180.0f;
			// Closes 20×deltaTime of the remaining angle each frame.
			zrotate += (rotate - zrotate) * Time.deltaTime * 20.0f;
			arrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, zrotate);
		}
	}
	
	public enum VisualState
	{
		None = 0,
		DragDown = 1,
		DragReady = 2,
		Refreshing = 3
	}
	
	public UITableRefreshRow.VisualState State
	{
		get
		{
			return state;
		}
		set
		{
			state = value;
			indicator.gameObject.active = value == UITableRefreshRow.VisualState.Refreshing;
			arrow.gameObject.active = value == UITableRefreshRow.VisualState.DragDown || value == UITableRefreshRow.VisualState.DragReady;
			
			switch (state)
			{
				case UITableRefreshRow.VisualState.DragDown:
					label.text = "Pull down to refresh...";
					break;
				
				case UITableRefreshRow.VisualState.DragReady:
					label.text = "Release to refresh...";
					break;
				
				case UITableRefreshRow.VisualState.Refreshing:
					label.text = "Refreshing...";
					break;
				
				default:
					label.text = string.Empty;
					break;
			}
		}
	}
}
