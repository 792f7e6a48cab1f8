// Stand-in for the game server's score record: one player's score on a board.
public class CloudScore
{
    public string UserId { get; set; }
    public int Score { get; set; }
}
