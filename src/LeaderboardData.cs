/*
 * Holds one player's leaderboard entry, with player and Facebook ids, rank, score and crowns, plus
 * a text dump of those fields.
 */
using System.Text;

public class LeaderboardData {
    public string playerId;
    public string facebookId;
    public int playerRank;
    public int playerScore;
    public int playerCrowns;
    /// <summary>
    /// Fields are appended as label:value with no separator between them, so the output runs
    /// together, e.g. "playerId:p1facebookId:f1playerRank:3...".
    /// </summary>
    public override string ToString() {
		StringBuilder dump = new StringBuilder();
		dump.Append("playerId:").Append(playerId );
		dump.Append("facebookId:").Append(facebookId );
		dump.Append("playerRank:").Append(playerRank  );
		dump.Append("playerScore:").Append(playerScore );
		dump.Append("playerCrowns:").Append(playerCrowns );
		return dump.ToString();
	}
}
