using UnityEngine;

/// <summary>
/// Background of one table section, sized by the table, with a title and an optional right button.
/// </summary>
public class UITableSection : UIContainer
{
    public UILabel titleLabel;
    public GameObject rightButton;

    public int SectionIndex { get; set; }

    public UITablePanel Table { get; set; }
}
