using System.ComponentModel.DataAnnotations;

namespace MiviDex.Common.Database.Model.Match;

/// <summary>
/// One row of the Matches table: a series between teams. At most one series is active (the
/// current one). The next-match ids link bracket series; a null id means no link.
/// </summary>
public class MatchData
{
    [Key]
    public uint MatchId { get; set; }

    public uint? SeasonId { get; set; }

    public string? Name { get; set; }

    public DateTime? Date { get; set; }

    public BestOfType Type { get; set; } = BestOfType.BO1;

    public MatchRuleSet RuleSet { get; set; }

    public bool IsActive { get; set; }

    public bool OnStage { get; set; }

    public uint? WinnerId { get; set; }

    public MatchLifecycleState LifecycleState { get; set; }

    public uint? NextMatchId { get; set; }

    public uint? WinnerNextMatchId { get; set; }

    public uint? LoserNextMatchId { get; set; }

    public void CopyMatchFrom(MatchData other)
    {
        SeasonId = other.SeasonId;
        Name = other.Name;
        Date = other.Date;
        Type = other.Type;
        RuleSet = other.RuleSet;
        IsActive = other.IsActive;
        OnStage = other.OnStage;
        WinnerId = other.WinnerId;
        LifecycleState = other.LifecycleState;
        NextMatchId = other.NextMatchId;
        WinnerNextMatchId = other.WinnerNextMatchId;
        LoserNextMatchId = other.LoserNextMatchId;
    }
}
