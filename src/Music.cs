using System;
using UnityEngine;

/// <summary>
/// The music clips: the main menu (by character, else the default), the run and super skate.
/// </summary>
[Serializable]
public class Music
{
    public AudioClip Menu;
    public AudioClip InGame;
    public AudioClip SuperSkate;
    public CharacterMusic[] CharacterMenu = new CharacterMusic[0];

    public AudioClip GetMenuMusic(string characterName)
    {
        for (int i = 0; i < this.CharacterMenu.Length; ++i)
        {
            if (this.CharacterMenu[i].CharacterName == characterName)
            {
                return this.CharacterMenu[i].Clip;
            }
        }
        return this.Menu;
    }

    [Serializable]
    public class CharacterMusic
    {
        public string CharacterName;
        public AudioClip Clip;
    }
}
