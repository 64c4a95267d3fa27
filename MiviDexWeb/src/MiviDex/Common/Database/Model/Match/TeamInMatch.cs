namespace MiviDex.Common.Database.Model.Match;

/// <summary>
/// One row of the TeamsInMatches table. StagePosition is the team's place on stage, from 1.
/// </summary>
public class TeamInMatch
{
    public uint MatchId { get; set; }

    public uint TeamId { get; set; }

    public uint StagePosition { get; set; }
}
