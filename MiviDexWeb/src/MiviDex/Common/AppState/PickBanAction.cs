namespace MiviDex.Common.AppState;

/// <summary>
/// What a champion select action did; the values match HostedPickBanAction.
/// </summary>
public enum PickBanAction
{
    Pick = 0,
    Ban = 1,
    LockIn = 2
}
