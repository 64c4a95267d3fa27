namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// One player's totals over the finished games of a season (or of one of its matches) that have
/// a stored post-game record; the averages are per game.
/// </summary>
public class PlayerSeasonStatsRow
{
    public Guid PUUID { get; set; }

    public string Alias { get; set; } = "";

    public string Tag { get; set; } = "";

    public uint? TeamId { get; set; }

    public int GamesPlayed { get; set; }

    public int Wins { get; set; }

    public int Kills { get; set; }

    public int Deaths { get; set; }

    public int Assists { get; set; }

    /// <summary>(kills + assists) / deaths, with no deaths counted as one.</summary>
    public float Kda { get; set; }

    public float AverageCreepScore { get; set; }

    public float AverageGold { get; set; }

    public float AverageDamageDealt { get; set; }

    public float AverageVisionScore { get; set; }

    /// <summary>Champion identifiers the player played, most played first.</summary>
    public List<string> Champions { get; set; } = new();
}
