using System.Collections;

public static class FacebookUtils
{
    /// <summary>
    /// Logs in to Facebook unless already logged in, registers the user with the cloud and gives
    /// the items for logging in.
    /// </summary>
    public static IEnumerator EnsureLoggedInAndUserRegistered(Game game, FacebookClient facebookClient, CloudClient cloudClient)
    {
        if (!facebookClient.IsSessionValid)
        {
            yield return facebookClient.LoginCr();
        }
        if (!facebookClient.IsSessionValid)
        {
            yield break;
        }
        yield return cloudClient.UpdateRegistrationCr();
        game.Director.EnsureLoggedInItemsAreGiven(true);
        game.SaveUserSettings();
    }
}
