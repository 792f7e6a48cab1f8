using System.Collections.Generic;

/// <summary>
/// The module window's saved state: its layers and the window's own state.
/// </summary>
public class PersistedState
{
    [JsonSerializable("layers", JsonOption.Container, typeof(PersistedLayer))]
    public List<PersistedLayer> layers = new List<PersistedLayer>();

    [JsonSerializable("state", JsonOption.Embedded)]
    public WindowModuleState state;

    /// <summary>
    /// The saved layer with this index, or null.
    /// </summary>
    public PersistedLayer GetLayer(int index)
    {
        for (int i = 0; i < this.layers.Count; ++i)
        {
            if (this.layers[i].index == index)
            {
                return this.layers[i];
            }
        }
        return null;
    }
}
