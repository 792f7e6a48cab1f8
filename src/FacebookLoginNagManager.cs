/// <summary>
/// Created by GameDirector.Initialize; it asks nothing of the player in this build.
/// </summary>
public class FacebookLoginNagManager
{
}
