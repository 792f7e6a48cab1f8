/*
 * Lays out rows supplied by an ITableData provider into a vertically scrolling list and drives
 * that list from drag, press and release input. Reload destroys the inner panel's children, asks
 * the provider for sections and rows, stacks them downward from the top edge through AddRows, and
 * records totalContentHeight. OnDrag and the fling speed move wantedOffset. Update pulls
 * wantedOffset back inside the scrollable range with an elastic bounce, updates the
 * pull-to-refresh row, and copies or eases it into actualScrollOffset, which is the inner panel's
 * local y. Awake must run before Reload, because Awake creates the inner panel and finds the
 * provider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class UITablePanel : UIContainer
{
	/// <summary>
	/// Raised with the row's path from RowClicked. Also raised with (-1,-1) when a release that was
	/// neither a drag nor a fling stop lands on the panel.
	/// </summary>
	public TableRowEvent Clicked;
	public TableRowEvent ClickedSectionButton;
	/// <summary>
	/// Raised when a drag is released while the refresh row shows DragReady. The row then stays in
	/// Refreshing until Reload resets it.
	/// </summary>
	public TableEvent DragRefresh;
	public GameObject dataProvider;
	public UITableSection sectionBackground;
	public float sectionTopPadding;
	public float sectionSidePadding;
	public float sectionBottomPadding;
	public float sectionInnerSidePadding;
	/// <summary>
	/// While true, Update calls Reload every frame, which rebuilds all rows.
	/// </summary>
	public bool rebuild;
	public UITableRefreshRow refreshRow;
	/// <summary>
	/// x and z are subtracted from the row width, y is the gap above each row, and w is the gap
	/// below it.
	/// </summary>
	public Vector4 rowMargin = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
	public Material depthMaskMaterial;
	/// <summary>
	/// Height used for rows whose customHeight is zero or less.
	/// </summary>
	public float rowHeight = 10.0f;
	public float bottomMargin;
	public bool clipContent;
	/// <summary>
	/// Height of all laid-out content. It is used with size.y and bottomMargin to find the largest
	/// scroll offset.
	/// </summary>
	protected float totalContentHeight;
	protected Vector2 totalDelta;
	/// <summary>
	/// Fling velocity in units per frame. A drag blends each delta into it, and Update keeps
	/// applying it after release.
	/// </summary>
	protected float speed;
	private UIButtonColor buttonLastPressed;
	private TextureQuad maskBottom;
	private TextureQuad maskTop;
	private Vector3 mLastPosition;
	/// <summary>
	/// Target scroll offset. actualScrollOffset follows it directly, or eases toward it when
	/// animateToOffset is set.
	/// </summary>
	protected float wantedOffset;
	protected Transform innerPanel;
	/// <summary>
	/// Set when a press stops a moving list, so that the matching release does not count as a
	/// click.
	/// </summary>
	protected bool ignoreNextClick;
	protected bool dragging;
	protected ITableData Data;
	protected bool animateToOffset;
	public bool enableScrolling = true;
	private bool disableRowClick;
	
	/// <summary>
	/// Stacks the section's rows downward from startY, a local y that decreases with each row and
	/// ends at the bottom of the last row's lower margin. Example: with startY 50, rowMargin y 2
	/// and w 3, and row height 10, the row is centered at 43 and startY is left at 35. Rows the
	/// provider returns as null take no space.
	/// </summary>
	public void AddRows(int sectionIndex, int numRows, float sectionWidth, ref float startY)
	{
		var xpos = 0.0f;
		
		for (var r = 0; r < numRows; r++)
		{
			var path = new IndexPath(sectionIndex, r);
			
			var row = Data.CreateRowForIndexPath(path);
			
			if (row != null)
			{
				row.indexPath = new IndexPath(sectionIndex, r);
				row.Table = this;
				row.depth = depth + 1;
				// The row keeps its own z, while x and y are replaced below.
				var z = row.transform.localPosition;
				row.transform.parent = innerPanel.transform;
				row.transform.localScale = Vector3.one;
				var margin = rowMargin.x + rowMargin.z;
				
				var prefabHeight = row.customHeight;
				if (prefabHeight <= 0.0f)
				{
					prefabHeight = rowHeight;
				}
				
				// Width is the given width less the left and right margins.
				row.size = new Vector3(sectionWidth - margin, prefabHeight, row.transform.localScale.z);
				
				startY -= rowMargin.y;
				row.transform.localPosition = new Vector3(xpos, startY - row.size.y * 0.5f, z.z);
				startY -= row.size.y;
				startY -= rowMargin.w;
				if (clipContent)
				{
					ApplyClipAreaRecursively(row.transform, GetClipArea());
				}
			}
		}
	}
	
	/// <summary>
	/// Writes the clip rectangle into the UIWidget on root, if it has one, and on every descendant.
	/// Rows added or moved later need this call again.
	/// </summary>
	public void ApplyClipAreaRecursively(Transform root, Vector4 area)
	{
		var p = root.GetComponent<UIWidget>();
		
		if (p != null)
		{
			p.drawRegion = area;
		}
		
		foreach (Transform child in root.transform)
		{
			ApplyClipAreaRecursively(child, area);
		}
	}
	
	protected override void Awake()
	{
		if (Application.isPlaying)
		{
			// Creates the InnerPanel child that all rows hang under. Scrolling moves only this
			// child, so the panel's own transform stays put.
			var panelContainer = new GameObject();
			innerPanel = panelContainer.transform;
			innerPanel.parent = transform;
			innerPanel.localPosition = Vector3.zero;
			panelContainer.name = "InnerPanel";
			
			// Each mask quad is 10 units tall and panel-wide. One sits just above the visible area
			// and one just below it, one unit in front on z, on the panel's layer.
			if (depthMaskMaterial != null)
			{
				var maskTopObject = new GameObject("MaskTop", new[]
				{
					typeof(TextureQuad)
				});
				maskTop = maskTopObject.GetComponent<TextureQuad>();
				maskTop.renderer.material = depthMaskMaterial;
				maskTop.transform.parent = transform;
				maskTop.transform.localScale = new Vector3(size.x, 10.0f, 1.0f);
				maskTop.transform.localPosition = new Vector3(0.0f, maskTop.transform.localScale.y * 0.5f + size.y * 0.5f, - 1.0f);
				maskTop.gameObject.layer = gameObject.layer;
				
				var maskBottomObject = new GameObject("MaskBottom", new[]
				{
					typeof(TextureQuad)
				});
				maskBottom = maskBottomObject.GetComponent<TextureQuad>();
				maskBottom.renderer.material = depthMaskMaterial;
				maskBottom.transform.parent = transform;
				maskBottom.transform.localScale = new Vector3(size.x, 10.0f, 1.0f);
				maskBottom.transform.localPosition = new Vector3(0.0f, - (maskBottom.transform.localScale.y * 0.5f + size.y * 0.5f), - 1.0f);
				maskBottom.gameObject.layer = gameObject.layer;
			}
			
			if (dataProvider != null)
			{
				// Takes the first MonoBehaviour on the provider object that implements ITableData.
				// If none does, Data stays null and Reload builds nothing.
				foreach (var c in dataProvider.GetComponents<MonoBehaviour>())
				{
					Data = c as ITableData;
					
					if (Data != null)
					{
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Computes the offset that centers row index in the view, assuming every row has the given
	/// height and lies after sectionTopPadding. Example: top padding 4, height 10, margins 0, index
	/// 3 and view height 40 give 4 + 30 + 5 - 20 = 19, which is then clamped to the scroll range.
	/// </summary>
	public virtual void EnsureVisibleFixedHeightRow(int index, float rowHeight, bool animate)
	{
		var wanted = sectionTopPadding + index * (rowHeight + rowMargin.y + rowMargin.w) + rowHeight * 0.5f;
		wanted -= size.y * 0.5f;
		animateToOffset = animate;
		
		wantedOffset = Mathf.Clamp(wanted, 0.0f, totalContentHeight - (size.y - bottomMargin));
	}
	
	/// <summary>
	/// Returns the panel's world center together with half its width and height, the form that
	/// drawRegion is given in.
	/// </summary>
	private Vector4 GetClipArea()
	{
		var worldPos = transform.position;
		return new Vector4(worldPos.x, transform.position.y, size.x * 0.5f, size.y * 0.5f);
	}
	
	/// <summary>
	/// A drag becomes a scroll only once the summed movement exceeds 40 units; smaller movement can
	/// still end as a click. Each delta moves the target directly, and speed averages with the
	/// latest delta so a release continues at about the recent pace.
	/// </summary>
	public virtual void OnDrag(Vector2 delta)
	{
		delta = ToLogicalScreen(delta);
		
		totalDelta += delta;
		var mag = ToLogicalScreen(new Vector2(0f, 40f));
		
		if (!dragging && totalDelta.magnitude > mag.y)
		{
			dragging = true;
		}
		
		if (dragging && enableScrolling)
		{
			wantedOffset += delta.y;
			speed = (speed + delta.y) * 0.5f;
		}
	}
	
	/// <summary>
	/// Reapplies clipping to every row, because the clip area is in world space and moves with the
	/// panel.
	/// </summary>
	protected void OnPositionChanged()
	{
		if (clipContent)
		{
			ApplyClipAreaRecursively(innerPanel.transform, GetClipArea());
		}
	}
	
	/// <summary>
	/// A press during a fling stops the fling and suppresses the click for this press. dragging is
	/// reset so the new gesture starts undecided.
	/// </summary>
	public virtual void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (speed != 0.0f)
			{
				speed = 0.0f;
				totalDelta = Vector2.zero;
				ignoreNextClick = true;
			}
			
			dragging = false;
		}
	}
	
	/// <summary>
	/// A release without a drag reports a click on (-1,-1), unless it stopped a fling. A release
	/// after a drag fixes the target where the list is shown now and starts a refresh if the
	/// refresh row was armed. All gesture state is cleared afterwards.
	/// </summary>
	public virtual void OnReleaseAtPos(Vector2 pos)
	{
		if (!dragging)
		{
			if (!ignoreNextClick && Clicked != null)
			{
				Clicked(new IndexPath(- 1, - 1));
			}
		}
		else
		{
			wantedOffset = actualScrollOffset;
			
			if (refreshRow != null && refreshRow.State == UITableRefreshRow.VisualState.DragReady && DragRefresh != null)
			{
				refreshRow.State = UITableRefreshRow.VisualState.Refreshing;
				DragRefresh();
			}
		}
		
		ignoreNextClick = false;
		ButtonLastPressed = null;
		totalDelta = Vector2.zero;
		dragging = false;
	}
	
	public virtual void Reload()
	{
		// Every child except the refresh row is destroyed, then content is rebuilt downward from
		// the top edge at half the panel height.
		foreach (Transform child in innerPanel.transform)
		{
			if (refreshRow == null || child != refreshRow.transform)
			{
				DestroyObject(child.gameObject);
			}
		}
		
		if (Data != null)
		{
			var yOffset = size.y * 0.5f;
			// totalContentHeight briefly holds the start y, so the final height can be taken as
			// start minus end.
			totalContentHeight = yOffset;
			
			if (refreshRow != null)
			{
				refreshRow.transform.parent = innerPanel.transform;
				refreshRow.size = new Vector2(size.x, refreshRow.size.y);
				// The refresh row sits just above the top edge, so it is seen only when the list
				// is pulled past offset zero.
				refreshRow.transform.localPosition = new Vector3(0.0f, yOffset + refreshRow.size.y * 0.5f, 0.0f);
			}
			
			var sections = Data.GetNumberOfSections();
			
			for (var s = 0; s < sections; s++)
			{
				var numRows = Data.GetNumberOfRows(s);
				
				// Empty sections get no background and take no space.
				if (numRows == 0)
				{
					continue;
				}
				
				var si = Data.GetSectionInfo(s);
				
				// A section with info gets a copy of sectionBackground sized around its rows plus
				// top and bottom padding. Without info, the rows take the full panel width with no
				// padding.
				if (si != null)
				{
					var background = (UITableSection)Instantiate(sectionBackground);
					// Start hid the template, so its copies are shown here.
					background.gameObject.SetActiveRecursively(true);
					
					if (background.rightButton != null)
					{
						background.rightButton.gameObject.SetActiveRecursively(si.buttonActive);
					}
					
					background.SectionIndex = s;
					background.Table = this;
					background.transform.parent = innerPanel.transform;
					background.depth = depth;
					var sectionStart = yOffset;
					yOffset -= sectionTopPadding;
					var sectionWidth = size.x - sectionSidePadding;
					AddRows(s, numRows, sectionWidth - sectionInnerSidePadding, ref yOffset);
					yOffset -= sectionBottomPadding;
					// This value is negative because y decreases downward. The background is sized
					// by its negation and centered halfway up from yOffset.
					var sectionHeight = yOffset - sectionStart;
					background.transform.localScale = Vector3.one;
					background.size = new Vector2(sectionWidth, - sectionHeight);
					background.transform.localPosition = new Vector3(0.0f, yOffset - sectionHeight * 0.5f, background.transform.localPosition.z);
					background.gameObject.name = "Section" + s;
					background.titleLabel.text = si.title;
					
					if (clipContent)
					{
						ApplyClipAreaRecursively(background.transform, GetClipArea());
					}
				}
				else
				{
					AddRows(s, numRows, size.x, ref yOffset);
				}
			}
			
			// Example: a 100-unit panel starts at 50; if the rows end at -130, the content height
			// is 180.
			totalContentHeight = - (yOffset - totalContentHeight);
			
			if (refreshRow != null)
			{
				// Clears a Refreshing state, which lets Update's top limit return to zero.
				refreshRow.State = UITableRefreshRow.VisualState.None;
			}
		}
	}
	
	public void RowClicked(IndexPath path)
	{
		if (Clicked != null)
		{
			Clicked(path);
		}
	}
	
	public virtual void ScrollToEnd(bool animate)
	{
		// Content height less the view height above bottomMargin, or zero when the content fits.
		wantedOffset = Mathf.Max(totalContentHeight - (size.y - bottomMargin), 0.0f);
		animateToOffset = animate;
	}
	
	public virtual void ScrollToPoint(float y, bool animate)
	{
		animateToOffset = animate;
		
		wantedOffset = Mathf.Clamp(y, 0.0f, totalContentHeight - (size.y - bottomMargin));
	}
	
	public virtual void ScrollToTop(bool animate)
	{
		wantedOffset = 0.0f;
		animateToOffset = animate;
	}
	
	/// <summary>
	/// Row is -1 to mark a section-level event rather than a row.
	/// </summary>
	public virtual void SectionButtonClicked(int section)
	{
		if (ClickedSectionButton != null)
		{
			ClickedSectionButton(new IndexPath(section, - 1));
		}
	}
	
	protected virtual void Start()
	{
		// Hides the section template so only the copies made in Reload are seen.
		if (Application.isPlaying && sectionBackground != null)
		{
			sectionBackground.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Returns the vector unchanged. Both OnDrag's delta and its threshold pass through it.
	/// </summary>
	private Vector2 ToLogicalScreen(Vector2 p)
	{
		return p;
	}
	
	/// <summary>
	/// Runs the per-frame scroll steps in order: clipping on move, fling decay, top limit, refresh
	/// row state, bottom limit, then applying the target.
	/// </summary>
	public virtual void Update()
	{
		if (Application.isPlaying)
		{
			// Clipping is redone only when the panel moved by more than about 0.003 units, the
			// square root of this threshold.
			if (Vector3.SqrMagnitude(transform.position - mLastPosition) > 0.00001f)
			{
				mLastPosition = transform.position;
				OnPositionChanged();
			}
			
			var updateScroll = true;
			
			if (!dragging)
			{
				// While not dragging, the fling decays by 2% a frame and moves the target; below a
				// hundredth of a unit a frame it has stopped.
				speed *= 0.98f;
				if (Mathf.Abs(speed) < 0.01f)
				{
					speed = 0.0f;
				}
				wantedOffset += speed;
			}
			
			var minRefreshPanelOffset = 0.0f;
			
			// While refreshing, the list may rest pulled down by the refresh row's height so the
			// row stays visible.
			if (refreshRow != null && refreshRow.State == UITableRefreshRow.VisualState.Refreshing)
			{
				minRefreshPanelOffset = - refreshRow.size.y;
			}
			
			// Past the top limit, a released list closes 5×deltaTime of the gap each frame and
			// loses speed. A held list is shown halfway between the finger and the limit, which
			// gives rubber-band resistance; for example, a limit of 0 and a target of -40 while
			// dragging shows -20.
			if (wantedOffset < minRefreshPanelOffset)
			{
				if (!dragging)
				{
					wantedOffset += (minRefreshPanelOffset - wantedOffset) * Time.deltaTime * 5.0f;
					speed *= 0.85f;
				}
				else
				{
					updateScroll = false;
					actualScrollOffset = (wantedOffset + minRefreshPanelOffset) * 0.5f;
					speed = 0.0f;
				}
			}
			
			// Pulling past three quarters of the refresh row's height arms the refresh. A smaller
			// pull shows the hint, and letting go without arming clears it.
			if (refreshRow != null && refreshRow.State != UITableRefreshRow.VisualState.Refreshing)
			{
				if (dragging)
				{
					if (wantedOffset < - refreshRow.size.y * 0.75f)
					{
						refreshRow.State = UITableRefreshRow.VisualState.DragReady;
					}
					else
					{
						refreshRow.State = UITableRefreshRow.VisualState.DragDown;
					}
				}
				else
				{
					refreshRow.State = UITableRefreshRow.VisualState.None;
				}
			}
			
			var maxPanelOffset = Mathf.Max(totalContentHeight - (size.y - bottomMargin), 0.0f);
			
			// Applies the same elastic handling at the bottom limit.
			if (wantedOffset > maxPanelOffset)
			{
				if (!dragging)
				{
					wantedOffset += (maxPanelOffset - wantedOffset) * Time.deltaTime * 5.0f;
					speed *= 0.85f;
				}
				else
				{
					updateScroll = false;
					actualScrollOffset = (wantedOffset + maxPanelOffset) * 0.5f;
					speed = 0.0f;
				}
			}
			
			if (updateScroll)
			{
				if (animateToOffset)
				{
					var diff = wantedOffset - actualScrollOffset;
					
					// Within one unit the ease snaps to the target and stops animating. Otherwise
					// it covers 10×deltaTime of the gap per frame.
					if (Mathf.Abs(diff) < 1.0f)
					{
						actualScrollOffset = wantedOffset;
						animateToOffset = false;
					}
					else
					{
						actualScrollOffset += diff * 10.0f * Time.deltaTime;
					}
				}
				else
				{
					actualScrollOffset = wantedOffset;
				}
			}
			
			if (rebuild)
			{
				Reload();
			}
		}
	}
	
	/// <summary>
	/// The inner panel's local y. The setter ignores writes made before Awake has created the inner
	/// panel.
	/// </summary>
	protected float actualScrollOffset
	{
		get
		{
			return innerPanel.localPosition.y;
		}
		set
		{
			if (innerPanel != null)
			{
				var loc = innerPanel.localPosition;
				loc.y = value;
				innerPanel.localPosition = loc;
			}
		}
	}
	
	public UIButtonColor ButtonLastPressed
	{
		get
		{
			return buttonLastPressed;
		}
		set
		{
			buttonLastPressed = value;
		}
	}
	
	public bool DisableRowClick
	{
		get
		{
			return disableRowClick;
		}
		set
		{
			disableRowClick = value;
		}
	}
	
	[Serializable]
	public struct IndexPath
	{
		public readonly int section;
		public readonly int row;
		
		public IndexPath(int s, int r)
		{
			section = s;
			row = r;
		}
		
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		public override string ToString()
		{
			return "[" + section + "," + row + "]";
		}
		
		public static bool operator ==(IndexPath a, IndexPath b)
		{
			return a.row == b.row && a.section == b.section;
		}
		
		public static bool operator !=(IndexPath a, IndexPath b)
		{
			return !(a == b);
		}
	}
	
	/// <summary>
	/// Layout record for one non-empty section, filled by the virtual panel's Reload. startOffset
	/// is the section's top y, and height is negative.
	/// </summary>
	public class SectionInfo
	{
		public int section;
		public string title;
		public bool buttonActive;
		public float startOffset;
		public float topPadding;
		public float height;
		public int numRows;
	}
	
	public class TableInfo
	{
		public List<int> sectionRows;
		public List<string> sectionNames;
	}
	
	/// <summary>
	/// Supplies section counts, row counts and section info, and creates rows on demand for both
	/// panel types.
	/// </summary>
	public interface ITableData
	{
		UITableRow CreateRowForIndexPath(IndexPath path);
		
		UITableRow CreateRowForSectionHeader(int section);
		
		int GetNumberOfRows(int section);
		
		int GetNumberOfSections();
		
		SectionInfo GetSectionInfo(int section);
	}
	
	public delegate void TableEvent();
	
	public delegate void TableRowEvent(IndexPath path);
}
