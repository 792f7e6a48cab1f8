// Stand-in for the rate-the-app prompt: created by the director; no prompt is shown.
public class ReviewManager
{
    public ReviewManager(GameDirector director)
    {
    }
}
