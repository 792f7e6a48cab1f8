/// <summary>
/// The powerups. Values index CharacterDatabase.powerupValues and are shifted into bit masks, so
/// the order is fixed.
/// </summary>
public enum PowerupType
{
    Magnet,
    Cloud,
    Score2x,
    Rocket,
    Shield
}
