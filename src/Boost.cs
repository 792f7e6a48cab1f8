/// <summary>
/// A persisted boost entity holding its serialized amount and activation flag.
/// </summary>
public class Boost : Entity<Boost, BoostDefinition>
{
    [JsonSerializable("amount")]
    public int Amount { get; set; }

    public bool IsActivated { get; set; }
}
