// Stand-in for the Facebook SDK client: logged out until the game's login flow runs LoginCr, which
// signs in the local player named by FACEBOOK_PLAYER_NAME (default "Player").
using System;
using System.Collections;

public class FacebookClient
{
    public event Action FacebookLogin;

    public FacebookClient(string appId, string appNamespace, string urlSuffix, string redirectUrl, string openGraphVersion)
    {
    }

    public bool IsSessionValid { get; private set; }
    public bool LoginInProgress { get; private set; }
    public FacebookUser CachedMe { get; private set; }

    /// <summary>
    /// The login dialog answers on the next frame; then the session is valid and FacebookLogin is raised.
    /// </summary>
    public IEnumerator LoginCr()
    {
        LoginInProgress = true;
        yield return null;
        CachedMe = LocalPlayer();
        IsSessionValid = true;
        LoginInProgress = false;
        if (FacebookLogin != null)
        {
            FacebookLogin();
        }
    }

    /// <summary>
    /// Refreshes the cached profile of a valid session.
    /// </summary>
    public IEnumerator Update()
    {
        if (IsSessionValid)
        {
            CachedMe = LocalPlayer();
        }
        yield break;
    }

    /// <summary>
    /// Keeps the player's best score on the app's Facebook scores board in the server store.
    /// </summary>
    public void SubmitScore(int score)
    {
        if (!IsSessionValid)
        {
            return;
        }
        GameServerStore store = GameServerStore.Load();
        store.SubmitScore("leaderboards", "facebook", CachedMe.Id, score);
        store.Save();
    }

    /// <summary>
    /// The name of the player on this device.
    /// </summary>
    internal static string LocalPlayerName
    {
        get
        {
            string name = Environment.GetEnvironmentVariable("FACEBOOK_PLAYER_NAME");
            return string.IsNullOrEmpty(name) ? "Player" : name;
        }
    }

    private static FacebookUser LocalPlayer()
    {
        return new FacebookUser("fb-" + LocalPlayerName, LocalPlayerName);
    }
}
