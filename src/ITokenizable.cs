/// <summary>
/// A definition that collected tokens can unlock; TokenID names its TokenDefinition.
/// </summary>
public interface ITokenizable
{
    string TokenID { get; }
}
