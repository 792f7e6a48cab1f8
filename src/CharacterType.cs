/// <summary>
/// One value per playable character; the names appear in mission data and travel ids.
/// </summary>
public enum CharacterType
{
    Theo,
    Feng,
    Mila,
    Kenji
}
