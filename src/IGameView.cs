/// <summary>
/// A view that GameMenu initializes once and that its ViewDirector pops as soon as it reports
/// Finished.
/// </summary>
public interface IGameView
{
    bool Finished { get; }

    void Initialize(GameMenu gameMenu);
}
