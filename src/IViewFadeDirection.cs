/// <summary>
/// Which way a view animates: In when shown, Out when hidden.
/// </summary>
public enum IViewFadeDirection
{
    In,
    Out
}
