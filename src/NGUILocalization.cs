/// <summary>
/// The texts of the NGUI widgets: the same table as Language.
/// </summary>
public static class NGUILocalization
{

    public static string Get(string key)
    {
        return Language.Get(key);
    }
}
