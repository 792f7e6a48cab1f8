/*
 * Shows a long table by laying out only the rows near the view, with per-cacheId row pools offered
 * through CreateOrGetCachedRow. Reload measures every non-empty section into sections, places
 * section headers at once, and sets the content height. FindVisibleRows runs after Reload and on
 * every scroll through Scrolling. When the first visible row changes, it parks all pooled rows and
 * lays out rows from that point downward until past the bottom edge. A pooled row counts as in use
 * while its local x is below 99998; parking moves it to x 99999.
 */
using System.Collections.Generic;
using UnityEngine;


public class UITablePanelVirtual : UIScrollablePanelBase
{
	public GameObject dataProvider;
	public List<UITableRow> rowPrefabs;
	public UITableRefreshRow refreshRow;
	public float sectionSidePadding;
	public float sectionBottomPadding;
	public float sectionInnerSidePadding;
	public float rowHeight = 10f;
	protected UITablePanel.ITableData Data;
	private float lastActualOffset;
	/// <summary>
	/// Last first-visible path that was laid out. (-1,-1) forces the next layout.
	/// </summary>
	private UITablePanel.IndexPath lastVisiblePath = new UITablePanel.IndexPath(- 1, - 1);
	/// <summary>
	/// Every row made by CreateOrGetCachedRow, grouped by cacheId. Rows stay here until Reload
	/// clears the map.
	/// </summary>
	private Dictionary<string, List<UITableRow>> rowPoolPerId = new Dictionary<string, List<UITableRow>>();
	private List<UITablePanel.SectionInfo> sections = new List<UITablePanel.SectionInfo>();
	
	protected override void Awake()
	{
		base.Awake();
		
		if (dataProvider != null)
		{
			foreach (var c in dataProvider.GetComponents<MonoBehaviour>())
			{
				Data = c as UITablePanel.ITableData;
				
				if (Data != null)
				{
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns a parked row with this cacheId, or else instantiates the first matching prefab,
	/// parks it and adds it to the pool. Returns null if no prefab matches. The caller must mark
	/// the row used, or a later call returns the same row.
	/// </summary>
	public UITableRow CreateOrGetCachedRow(string cacheId)
	{
		var row = FindAvailableRow(cacheId);
		
		if (row != null)
		{
			return row;
		}
		
		foreach (var prefab in rowPrefabs)
		{
			if (prefab.cacheId == cacheId)
			{
				row = (UITableRow)Instantiate(prefab);
				row.gameObject.SetActiveRecursively(true);
				SetRowAsUsed(row, false);
				
				if (!rowPoolPerId.ContainsKey(cacheId))
				{
					rowPoolPerId[cacheId] = new List<UITableRow>();
				}
				
				rowPoolPerId[cacheId].Add(row);
				
				return row;
			}
		}
		
		return null;
	}
	
	public UITableRow FindAvailableRow(string cacheId)
	{
		if (rowPoolPerId.ContainsKey(cacheId))
		{
			var list = rowPoolPerId[cacheId];
			
			foreach (var row in list)
			{
				if (!IsRowUsed(row))
				{
					return row;
				}
			}
		}
		
		return null;
	}
	
	private void FindVisibleRows()
	{
		if (sections.Count == 0)
		{
			return;
		}
		
		var startSection = 0;
		
		var panelY = 0.0f;
		var halfHeight = size.y * 0.5f;

		// Scans from the last section to the first for the last one whose top, after scrolling, is
		// at or above the view's top edge.
		for (var i = sections.Count - 1; i >= 0; i--)
		{
			panelY = sections[i].startOffset - sections[i].topPadding + actualScrollOffset;

			if (panelY >= halfHeight)
			{
				startSection = i;
				break;
			}
		}
		
		var startYOffset = sections[startSection].startOffset - sections[startSection].topPadding;
		
		// Distance from that section's top down to the view top. Example: rowHeight 10 and a
		// distance of 35 give first row 3.
		var offsetInSection = (actualScrollOffset + startYOffset) - size.y * 0.5f;
		
		var firstRow = Mathf.FloorToInt(offsetInSection / rowHeight);
		var firstVisiblePath = new UITablePanel.IndexPath(startSection, firstRow);
		
		// Layout runs only when the first visible path changes, so scrolling within one row does
		// no layout.
		if (firstVisiblePath.row != lastVisiblePath.row || firstVisiblePath.section != lastVisiblePath.section)
		{
			lastVisiblePath = firstVisiblePath;
			// When the list is pulled above its top, negative rows are clamped to start at row 0.
			firstRow = Mathf.Max(firstRow, 0);
			
			foreach (var pair in rowPoolPerId)
			{
				foreach (var row in pair.Value)
				{
					SetRowAsUsed(row, false);
				}
			}
			
			var bottomEdge = - size.y * 0.5f;
			
			var xpos = 0.0f;
			var sectionWidth = size.x - sectionSidePadding - sectionInnerSidePadding;
			
			// Center y of the first row, before the section's header height is subtracted.
			var panelOffset = sections[startSection].startOffset - (firstRow + 0.5f) * rowHeight;
			
			for (var sectionIndex = startSection; sectionIndex < sections.Count; sectionIndex++)
			{
				var pastBottom = false;
				var section = sections[sectionIndex];
				
				panelOffset -= section.topPadding;
				
				for (var r = firstRow; r < section.numRows; r++)
				{
					// Sections without rows are not listed, so the path takes the data's section.
					var path = new UITablePanel.IndexPath(section.section, r);
					
					var row = Data.CreateRowForIndexPath(path);
					
					row.transform.parent = ScrollRoot.transform;
					row.indexPath = path;
					row.size = new Vector3(sectionWidth, rowHeight, row.transform.localScale.z);
					row.transform.localPosition = new Vector3(xpos, panelOffset, -0.001f);
					row.transform.localScale = Vector3.one;
					SetRowAsUsed(row, true);
					
					panelOffset -= rowHeight;
					
					var worldPos = panelOffset + actualScrollOffset;
					
					// Stops once a row lies two row heights below the bottom edge, so rows are
					// ready just beyond the view.
					if (worldPos + rowHeight * 2.0f < bottomEdge)
					{
						pastBottom = true;
						break;
					}
				}
				
				if (pastBottom)
				{
					break;
				}
				
				// Later sections start from their first row, after the previous section's bottom
				// padding.
				firstRow = 0;
				panelOffset -= sectionBottomPadding;
			}
		}
	}
	
	public int GetTotalRowsInPool()
	{
		var total = 0;
		
		foreach (var pair in rowPoolPerId)
		{
			total += pair.Value.Count;
		}
		
		return total;
	}
	
	private bool IsRowUsed(UITableRow row)
	{
		// Parked rows sit at x 99999, so anything below 99998 counts as in use.
		return row.transform.localPosition.x < 99998.0f;
	}
	
	public void Reload()
	{
		// Falls back to the first prefab's height when rowHeight is not positive.
		if (rowHeight <= 0 && rowPrefabs.Count > 0)
		{
			rowHeight = rowPrefabs[0].size.y;
		}
		
		foreach (var row in rowPrefabs)
		{
			if (row.gameObject.active)
			{
				row.gameObject.SetActiveRecursively(false);
			}
		}
		
		sections.Clear();

		foreach (Transform child in ScrollRoot.transform)
		{
			if (refreshRow == null || child != refreshRow.transform)
			{
				DestroyObject(child.gameObject);
			}
		}
		
		rowPoolPerId.Clear();
		lastVisiblePath = new UITablePanel.IndexPath(-1, -1);
		
		if (Data != null)
		{
			var yOffset = 0.0f;
			SetTotalContentHeight(0.0f);
			
			if (refreshRow != null)
			{
				refreshRow.transform.parent = ScrollRoot.transform;
				refreshRow.size = new Vector2(size.x, refreshRow.size.y);
				refreshRow.transform.localPosition = new Vector3(0.0f, yOffset + refreshRow.size.y * 0.5f, 0.0f);
			}
			
			var sectionCount = Data.GetNumberOfSections();
			
			for (var s = 0; s < sectionCount; s++)
			{
				var numRows = Data.GetNumberOfRows(s);
				
				if (numRows == 0)
				{
					continue;
				}
				
				var sectionInfo = new UITablePanel.SectionInfo();
				sections.Add(sectionInfo);
				
				if (sectionInfo != null)
				{
					sectionInfo.section = s;
					// Content starts at y 0 and grows downward. Each section stores its top,
					// header height and row count for FindVisibleRows.
					sectionInfo.startOffset = yOffset;
					sectionInfo.numRows = numRows;

					var headerRow = Data.CreateRowForSectionHeader(s);

					if (headerRow != null)
					{
						headerRow.transform.parent = ScrollRoot;
						headerRow.size = new Vector2(size.x, headerRow.size.y);
						headerRow.transform.localPosition = new Vector3(0.0f, yOffset - headerRow.size.y * 0.5f, -0.001f);
						yOffset -= headerRow.size.y;
						sectionInfo.topPadding = headerRow.size.y;
					}

					yOffset -= numRows * rowHeight;
					sectionInfo.height = yOffset - sectionInfo.startOffset;
				}
			}
			
			// At least the view height, so short content still fills one screen.
			SetTotalContentHeight(Mathf.Max(-yOffset, size.y));

			if (refreshRow != null)
			{
				refreshRow.State = UITableRefreshRow.VisualState.None;
			}
			
			FindVisibleRows();
			SetScroll(0.0f);
		}
	}
	
	protected override void Scrolling()
	{
		// Re-checks the visible rows after the base class moves the content.
		base.Scrolling();
		FindVisibleRows();
	}
	
	private void SetRowAsUsed(UITableRow row, bool value)
	{
		var loc = row.transform.localPosition;
		loc.x = value ? 0.0f : 99999.0f;
		row.transform.localPosition = loc;
	}
	
	public List<UITableRow> ActiveRows
	{
		get
		{
			// Builds a new list of the in-use rows on each read.
			var rows = new List<UITableRow>();
			
			foreach (var pair in rowPoolPerId)
			{
				foreach (var row in pair.Value)
				{
					if (IsRowUsed(row))
					{
						rows.Add(row);
					}
				}
			}
			
			return rows;
		}
	}
}
