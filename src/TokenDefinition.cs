/// <summary>
/// Configuration: a collectable token; Amount tokens unlock the board or character whose TokenID
/// is ID.
/// </summary>
public class TokenDefinition
{

    [JsonSerializable("id")]
    public string ID { get; set; }

    /// <summary>
    /// Sprite name.
    /// </summary>
    [JsonSerializable("icon")]
    public string Icon { get; set; }

    [JsonSerializable("amount")]
    public int Amount { get; set; }
}
