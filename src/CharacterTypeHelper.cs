using System;

public static class CharacterTypeHelper
{
    /// <summary>
    /// Reads a character type name, ignoring case; false for an empty or unknown name.
    /// </summary>
    public static bool TryGetFromID(string id, out CharacterType characterType)
    {
        return Enum.TryParse(id, true, out characterType) && Enum.IsDefined(typeof(CharacterType), characterType);
    }
}
