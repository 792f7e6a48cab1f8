// Stand-in for the game server's user record: a player known to the server.
public class CloudUser
{
    public CloudUser(string cloudId, string displayName, string facebookId)
    {
        this.CloudId = cloudId;
        this.DisplayName = displayName;
        this.FacebookId = facebookId;
    }

    public string CloudId { get; private set; }
    public string DisplayName { get; private set; }
    public string FacebookId { get; private set; }
}
