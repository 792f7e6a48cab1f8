/// <summary>
/// The developer menu, with the switch for the developer HUD on the game camera.
/// </summary>
public class DeveloperMenuView : View
{
    public static bool ShowDeveloperHUD = false;
}
