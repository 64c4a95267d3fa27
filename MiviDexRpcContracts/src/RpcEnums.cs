/*
 * Numeric codes shared by the contracts: int constants for connection state, with 0 as Unknown so
 * a default int reads as Unknown.
 */
namespace MiviDex.Rpc.Contracts;

public static class GameConnection
{
    public const int Unknown = 0;
    public const int Connected = 1;
    public const int Disconnected = 2;
}

/// <summary>
/// Enum members take values from 0 in order, so the first member is each type's default and
/// reordering renumbers the rest; for example, Fearless is 2.
/// </summary>
public enum HostedMatchLifecycle
{
    Scheduled,
    Active,
    Completed,
    Abandoned,
}

public enum HostedPickBanAction
{
    Pick,
    Ban,
    LockIn,
}

public enum HostedPostGameDataType
{
    At14Min,
    FullGame,
}

public enum HostedRuleSet
{
    Standard,
    PartialFearless,
    Fearless,
}

public enum HostedTeamMemberRole
{
    Unknown,
    Player,
    Coach,
    Manager,
    Analyst,
    Substitute,
}

public enum RoomCameraBroadcast
{
    Unknown,
    Off,
    On,
}

public enum RoomMemberPresence
{
    Unknown,
    Online,
    Stale,
}
