// Stand-in for Facebook Open Graph story posting: created by the director; stories go through
// SocialSharingHelper, which reports them as not posted.
public class FacebookOpenGraphManager
{
    public FacebookOpenGraphManager(GameDirector director)
    {
    }
}
