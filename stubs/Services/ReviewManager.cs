// Stand-in for the rate-the-app prompt: created by the director; no prompt is shown.
public class ReviewManager {
    private readonly GameDirector director;

    public ReviewManager(GameDirector director) {
        this.director = director;
    }
}
