/// <summary>
/// Facts about the device the game runs on. The headless build is one fixed device: version 1, a
/// phone, fast enough for morphing skins.
/// </summary>
public static class SystemInfoHelper
{

    /// <summary>
    /// The build's version number, as text.
    /// </summary>
    public const string BundleVersion = "1";

    public static bool IsTablet()
    {
        return false;
    }

    public static bool IsLowPerformanceDevice()
    {
        return false;
    }
}
