using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's stretch of the world tour: from StartRank to EndRank, with its themes on the way.
/// </summary>
[Serializable]
public class TravelCharacter
{
    public CharacterType CharacterType;
    public int StartRank;
    public int EndRank;
    public List<TravelTheme> Themes = new List<TravelTheme>();
    public Transform dot;

    public bool ContainsTheme(TravelTheme theme)
    {
        return this.Themes.Contains(theme);
    }
}
