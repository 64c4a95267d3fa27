using System.ComponentModel.DataAnnotations;
using MiviDex.Common.Database.Model.Match;

namespace MiviDex.Common.Database.Model.Game;

/// <summary>
/// One row of the Games table: one game of a series. GameNumber counts from 1 within the series;
/// GameTime is the game's length in seconds once known.
/// </summary>
public class GameData
{
    [Key]
    public uint GameId { get; set; }

    public uint MatchId { get; set; }

    public int GameNumber { get; set; }

    public uint? GameWinnerId { get; set; }

    public bool IsActive { get; set; }

    public bool IsComplete { get; set; }

    public float? GameTime { get; set; }

    public DateTime? GameDate { get; set; }

    public MatchRuleSet RuleSet { get; set; }

    public string? Patch { get; set; }

    public void CopyGameFrom(GameData other)
    {
        MatchId = other.MatchId;
        GameNumber = other.GameNumber;
        GameWinnerId = other.GameWinnerId;
        IsActive = other.IsActive;
        IsComplete = other.IsComplete;
        GameTime = other.GameTime;
        GameDate = other.GameDate;
        RuleSet = other.RuleSet;
        Patch = other.Patch;
    }
}
