// Stand-in for the Facebook SDK's user profile.
public class FacebookUser
{
    public FacebookUser(string id, string name)
    {
        this.Id = id;
        this.Name = name;
    }

    public string Id { get; private set; }
    public string Name { get; private set; }
}
