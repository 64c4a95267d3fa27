namespace MiviDex.Common.Database.Model.Match;

/// <summary>
/// Where a series stands: waiting, the one being broadcast, or decided.
/// </summary>
public enum MatchLifecycleState
{
    Scheduled = 0,
    Current = 1,
    Completed = 2,
}
