/// <summary>
/// The kinds of prize a daily event can award.
/// </summary>
public enum DailyEventPrize
{
    Coins,
    Bucks,
    GearBox,
    SuperGearBox,
    FinalBlast,
    Headstart,
    Shield,
    Token
}
