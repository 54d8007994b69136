/// <summary>
/// The capture-the-flag leaderboard: team counts and the captures by team, kept as the payload
/// leaderboard keeps its bombs.
/// </summary>
public class CTFLeaderboard : PayloadLeaderboard
{
}
