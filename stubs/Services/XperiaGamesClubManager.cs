// Stand-in for the vendor's games club programme: created by the director; it offers nothing.
public class XperiaGamesClubManager
{
}
