/*
 * Shows the grid of boards in one category and tracks which one is selected. UpdateCategory
 * rebuilds the items from the board database and restores the board last selected in that
 * category. On a first visit it falls back to the current board or the first item. The choice for
 * each category survives switching categories because it is kept in categoryToSelectedBoard. Every
 * selection change, including the null one made while clearing, raises SelectedItemChanged with
 * this list. Initialize must run before anything else, since it creates the item list and the
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuBoardsList : MonoBehaviour
{
    public event System.Action<MainMenuBoardsList> SelectedItemChanged;

    #region Variables

    public GameObject itemPrefab    = null;
    public UIGrid gridPanel         = null;
    public UILabel title            = null;

    /// <summary>
    /// Keyed by category id.
    /// </summary>
    private Dictionary<string, BoardDefinition> categoryToSelectedBoard;
    private string categoryID       = null;
    private Game game               = null;
    private List<MainMenuBoardsListItem> items = null;
    private MainMenuBoardsListItem selectedItem = null;
    #endregion

    #region Public methods
    
    public string CategoryID
    {
        get
        {
            return categoryID;
        }
    }

    public MainMenuBoardsListItem SelectedItem
    {
        get
        {
            return selectedItem;
        }
        // Records the board for the current category unless the value is null, marks only the
        // matching item as selected, then raises SelectedItemChanged.
        set
        {
            selectedItem = value;
            if(selectedItem != null)
            {
                categoryToSelectedBoard[categoryID] = selectedItem.BoardDefinition;                        
            }
            for (int index = 0; index < items.Count; index++)
            {
                items[index].IsSelected = selectedItem == items[index];
            }
            if(SelectedItemChanged != null)
            {
                SelectedItemChanged(this);
            }
        }
    }

    #endregion

    #region Private methods
    /// <summary>
    /// Orders owned items first, then by board name using string.CompareTo.
    /// </summary>
    private void AlignItems()
    {
        if(items.Count > 0)
        {
            items.Sort((MainMenuBoardsListItem a, MainMenuBoardsListItem b) =>
                       {
                            if(a.IsOwned && !b.IsOwned)
                                return -1;
                            if(b.IsOwned && !a.IsOwned)
                                return 1;
                            return a.BoardDefinition.Name.CompareTo(b.BoardDefinition.Name);
                       });         
        }
    }

    /// <summary>
    /// Splits a rect into numWindows cells with width = ceil(sqrt(n)) columns: full rows first,
    /// then a last row whose remain cells stretch across the whole width. For n = 5 this gives
    /// width 3, rows 1 and remain 2, so heights are H/2, the first row has three cells W/3 wide and
    /// the second row two cells W/2 wide. numWindows must be positive; 0 makes width 0 and the
    /// integer division throws.
    /// </summary>
    public static List<Rect> ArrangeRects(Rect original, int numWindows)
    {   
        int width = (int) Mathf.Ceil( Mathf.Sqrt ( numWindows ) );

        int rows = numWindows / width;
        int remain = numWindows % width;
        
        float windowWidth = original.width / width;
        float windowHeight = original.height / (remain == 0 ? rows : rows+1);
        
        List<Rect> aRect = new List<Rect>();
        
        // i is declared outside the loop so the remainder row below uses i == rows as its row
        // index.
        int i = 0;
        for(i = 0; i < rows; i++)
            for(int j = 0; j < width; j++)                           
                aRect.Add( new Rect(original.x+j*windowWidth, original.y+i*windowHeight, windowWidth, windowHeight));
        
        if(remain > 0)
        {
            windowWidth = original.width / remain;            
            for(int j = 0; j< remain; j++)
                aRect.Add( new Rect(original.x+j*windowWidth, original.y+i*windowHeight, windowWidth, windowHeight));
        }
        return aRect;
    }

    private void ClearItems()
    {
        for(int index = 0; index < items.Count; index++)
        {
            Destroy(items[index].gameObject);
        }
        items.Clear();
        // Assigning null goes through the SelectedItem setter, so listeners hear of the cleared
        // selection; the remembered board per category is kept.
        SelectedItem = null;
    }
    
    private void CreateItem(BoardDefinition boardDefinition, Transform parent)
    {
        GameObject newInstance = (GameObject)Instantiate(itemPrefab);
        // Every collider in the new item is enabled, including those on inactive children.
        foreach (var collider in newInstance.GetComponentsInChildren<Collider>(true))
        {
            collider.enabled = true;
        }
        newInstance.transform.parent = parent;
        newInstance.transform.localPosition = Vector3.zero;
        newInstance.transform.localScale = (SystemInfoHelper.IsTablet()) ? Vector3.one*0.8f : Vector3.one;
        
        MainMenuBoardsListItem listItem = newInstance.GetComponent<MainMenuBoardsListItem>();
        // Clicked is assigned rather than added to, so each item reports only to this list.
        listItem.Clicked = ItemClicked;
        listItem.Initialize(game, boardDefinition);

        items.Add(listItem);
    }

    private void CreateItems(string categoryID)
    {
        // The template is activated so its clones start active, then deactivated again so the
        // template itself stays hidden.
        itemPrefab.SetActive(true);
        List<BoardDefinition> boardDefinitions = game.Director.boardDatabase.GetBoardsInCategory(categoryID);
        for(int index = 0; index < boardDefinitions.Count; index++)
        {
            CreateItem(boardDefinitions[index], gridPanel.transform);
        }

        itemPrefab.SetActive(false);
        gridPanel.enabled = true;
        gridPanel.Reposition();
    }

    public void Initialize(Game game)
    {
        this.game = game;
        items = new List<MainMenuBoardsListItem>();
        categoryToSelectedBoard = new Dictionary<string, BoardDefinition>();
        if(SystemInfoHelper.IsTablet())
        {
            Vector3 scale = title.transform.localScale*0.8f;
            title.transform.localScale = scale;
        }
    }
    
    private void ItemClicked(MainMenuBoardsListItem item)
    {
        SelectedItem = item;
    }

    public void SelectFromBoardDefinition(BoardDefinition boardDefinition)
    {
        for(int index = 0; index < items.Count; index++)
        {
            if(items[index].BoardDefinition == boardDefinition)
            {
                SelectedItem = items[index];
                break;
            }
        }          
    }

    /// <summary>
    /// categoryID is stored before ClearItems, so the null selection event already reports the new
    /// category; an empty id leaves the grid empty.
    /// </summary>
    public void UpdateCategory(string categoryID)
    {
        this.categoryID = categoryID;

        ClearItems();

        if(!string.IsNullOrEmpty(categoryID))
        {
            CreateItems(categoryID);
        
            // On the first visit to a category that has items, remember the current board if it is
            // in this category, otherwise the first item in database order.
            if(!categoryToSelectedBoard.ContainsKey(categoryID) && items.Count > 0)
            {
                bool set = false;
                for(int index = 0; index < items.Count; index++)
                {
                    if(items[index].BoardDefinition == game.Director.UserSettings.Boards.Current.Definition)
                    {
                        categoryToSelectedBoard.Add(categoryID, items[index].BoardDefinition);
                        set = true;
                        break;
                    }
                }
                if(!set)
                {
                    categoryToSelectedBoard.Add(categoryID, items[0].BoardDefinition);
                }
            }

            if(items.Count > 0)
            {
                if(categoryToSelectedBoard.ContainsKey(categoryID))
                {
                    // If the remembered definition is not among the new items, nothing gets
                    // selected.
                    SelectFromBoardDefinition(categoryToSelectedBoard[categoryID]);
                }
                else
                {
                    SelectedItem = items[0];
                }
            }
        }
    }

    void UpdateTitle(string categoryID)
    {
        string category;
        ThemeTypes theme;

        if(ThemeLocalizations.TryGetThemeFromID(categoryID, out theme))
        {
            category = ThemeLocalizations.GetName(theme);
        }
        else
        {
            category = categoryID;
        }

        // The title reads like "<category> Boards 3/7" when 3 of 7 items are owned.
        int owned = 0;
        int max = 0;

        for(int index = 0; index < items.Count; index++)
        {
            if(items[index].IsOwned)
                owned++;
        }

        max = items.Count;

        title.text = string.Format("{0} {1} {2}/{3}", category, "Boards", owned, max);
    }

    public void UpdateUI()
    {
        // Items refresh first because UpdateTitle counts their IsOwned values.
        for(int index = 0; index < items.Count; index++)
        {
            items[index].UpdateUI();
        }
        UpdateTitle(categoryID);
    }   

    #endregion
}
