using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board categories, one button each in the order the board database first names them, with
/// the owned count. Every selection raises SelectedCategoryChanged, even of the same category.
/// </summary>
public class MainMenuBoardsCategoryList : MonoBehaviour
{
    public class Category
    {
        public string boardCategory;
        public GameObject item;
        public UILabel label;
    }

    /// <summary>
    /// Hidden template button with a UILabel; its UIButton calls CategoryClicked.
    /// </summary>
    public GameObject itemPrefab;
    public UIGrid grid;

    public event Action<MainMenuBoardsCategoryList> SelectedCategoryChanged;

    private Game game;
    private List<Category> categories = new List<Category>();
    private Category selectedCategory;

    public Category SelectedCategory
    {
        get { return selectedCategory; }
        private set
        {
            selectedCategory = value;
            for (int i = 0; i < categories.Count; i++)
            {
                // The selected button is drawn 20% larger.
                categories[i].item.transform.localScale = categories[i] == selectedCategory ? Vector3.one * 1.2f : Vector3.one;
            }
            if (SelectedCategoryChanged != null)
            {
                SelectedCategoryChanged(this);
            }
        }
    }

    public void Initialize(Game game)
    {
        this.game = game;
        itemPrefab.SetActive(true);
        List<BoardDefinition> boards = game.Director.boardDatabase.entities;
        for (int i = 0; i < boards.Count; i++)
        {
            if (FindCategory(boards[i].CategoryID) == null)
            {
                Category category = new Category();
                category.boardCategory = boards[i].CategoryID;
                category.item = (GameObject)Instantiate(itemPrefab);
                category.item.transform.parent = grid.transform;
                category.item.transform.localPosition = Vector3.zero;
                category.item.transform.localRotation = Quaternion.identity;
                category.item.transform.localScale = Vector3.one;
                category.label = category.item.GetComponentInChildren<UILabel>();
                categories.Add(category);
            }
        }
        itemPrefab.SetActive(false);
        grid.Reposition();
        UpdateUI();
    }

    public void SelectFromCategory(string boardCategory)
    {
        SelectedCategory = FindCategory(boardCategory);
    }

    /// <summary>
    /// Refreshes the counts; the first time, selects the category of the current board.
    /// </summary>
    public void TabShown()
    {
        UpdateUI();
        if (selectedCategory == null)
        {
            SelectFromCategory(game.Director.UserSettings.Boards.Current.Definition.CategoryID);
        }
    }

    public void UpdateUI()
    {
        for (int i = 0; i < categories.Count; i++)
        {
            string id = categories[i].boardCategory;
            ThemeTypes theme;
            string name = ThemeLocalizations.TryGetThemeFromID(id, out theme) ? ThemeLocalizations.GetName(theme) : id;
            categories[i].label.text = string.Format("{0} {1}/{2}", name, game.Director.UserSettings.Boards.BoardsOwnedInCategory(id), game.Director.boardDatabase.BoardsInCategory(id));
        }
    }

    /// <summary>
    /// Button handler; the sender is the clicked category button.
    /// </summary>
    public void CategoryClicked(GameObject button)
    {
        for (int i = 0; i < categories.Count; i++)
        {
            if (categories[i].item == button)
            {
                SelectedCategory = categories[i];
                return;
            }
        }
    }

    private Category FindCategory(string boardCategory)
    {
        for (int i = 0; i < categories.Count; i++)
        {
            if (categories[i].boardCategory == boardCategory)
            {
                return categories[i];
            }
        }
        return null;
    }
}
