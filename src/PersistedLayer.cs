using System.Collections.Generic;

/// <summary>
/// The saved state of one layer of the module window: its position in the layer list, the
/// selected module's prefab file, the unfolded paths and the scroll position.
/// </summary>
public class PersistedLayer
{
    [JsonSerializable("index")]
    public int index;

    [JsonSerializable("selectedModule")]
    public string selectedModule;

    [JsonSerializable("foldOuts", JsonOption.Container, typeof(int))]
    public Dictionary<string, int> foldOuts = new Dictionary<string, int>();

    [JsonSerializable("scrollX")]
    public float scrollX;

    [JsonSerializable("scrollY")]
    public float scrollY;
}
