/// <summary>
/// How JsonSerializer writes a member: None as a plain value, Container as a list or dictionary,
/// Embedded as a nested object.
/// </summary>
public enum JsonOption
{
    None,
    Container,
    Embedded
}
