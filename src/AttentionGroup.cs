using System.Collections.Generic;

/// <summary>
/// Configuration: the total run counts, ascending, at which the hint of a menu group shows again.
/// </summary>
public class AttentionGroup
{

    public AttentionGroup()
    {
        this.Runs = new List<int>();
    }

    [JsonSerializable("id")]
    public string ID { get; set; }

    [JsonSerializable("runs", JsonOption.Container, typeof(int))]
    public List<int> Runs { get; set; }
}
