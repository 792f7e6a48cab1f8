using System.Collections.Generic;

public static class AttentionGroupExtensions
{

    /// <summary>
    /// The group with the given ID, or null.
    /// </summary>
    public static AttentionGroup GetFromID(this List<AttentionGroup> groups, string id)
    {
        for (int i = 0; i < groups.Count; i++)
        {
            if (groups[i].ID == id)
            {
                return groups[i];
            }
        }
        return null;
    }
}
