using System.Collections;

/// <summary>
/// The final blast boost: the first death of the run is cancelled before any other boost or the
/// continue offer sees it, and the player blasts off in a head start flight from where it was put
/// back.
/// </summary>
public class FinalBlastBoost : HeadStartBoost
{
    private bool blasted;

    public override int OnGameOverPriority()
    {
        return 1;
    }

    public override void OnGameOver(ref bool cancelGameover)
    {
        if (!cancelGameover && !this.blasted)
        {
            this.blasted = true;
            cancelGameover = true;
        }
    }

    protected override IEnumerator Logic()
    {
        while (!this.blasted)
        {
            yield return null;
        }
        yield return Fly();
    }
}
