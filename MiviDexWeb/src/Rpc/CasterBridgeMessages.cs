using System;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Sent as a typed value by SetCasterVisibility, while CasterMemberDto carries visibility as a
/// string.
/// </summary>
public enum CasterRemoteVisibilityDto
{
    /// <summary>Member is hidden unless they have overlay access.</summary>
    Targeted,
    /// <summary>Member is a casting seat and is visible to the panel.</summary>
    All,
}

/// <summary>
/// Local desktop state for the /caster remote session. Collab gets its own code field
/// because the app can host League and collab in separate relay sessions.
/// </summary>
public sealed class CasterSessionStatusDto
{
    /// <summary>
    /// CollabAccessCode is a plain string while AccessCode is a DTO, since collab runs its own
    /// relay session.
    /// </summary>
    public bool Running { get; init; }
    public AccessCodeDto? AccessCode { get; init; }
    public string? CollabAccessCode { get; init; }
    public string? RelayUrl { get; init; }
    public string? RelayError { get; init; }
    public string? CollabRelayUrl { get; init; }
    public string? CollabRelayError { get; init; }
    public DateTime? StartedAtUtc { get; init; }
    public bool AutoStartWithMap { get; init; }
    public bool AutoStartOnLogin { get; init; }
    public int MemberCount { get; init; }
    public int MaxMembers { get; init; }
    public CasterMemberDto[]? Members { get; init; }
    public int TunnelOwnerCount { get; init; }
    /// <summary>
    /// Unlike the brush status, this also counts as multi-user when Members holds one entry while
    /// MemberCount is 0 or 1.
    /// </summary>
    public bool IsMultiUser => MemberCount > 1 || Members is { Length: > 0 };
}

/// <summary>
/// One caster panel member, with the source app it joined from, its visibility and its access
/// profiles.
/// </summary>
public sealed class CasterMemberDto
{
    public string MemberId { get; init; } = "";
    public string SourceApp { get; init; } = "";
    public string DisplayName { get; init; } = "";
    public bool IsApi { get; init; }
    public DateTime JoinedAtUtc { get; init; }
    public DateTime LastSeenAtUtc { get; init; }
    /// <summary>
    /// Holds the name of a CasterRemoteVisibilityDto value; defaults to Targeted, so the member
    /// stays hidden unless it has overlay access.
    /// </summary>
    public string Visibility { get; init; } = "Targeted";
    /// <summary>
    /// Never null by default, so a member with no profiles shows an empty list.
    /// </summary>
    public CasterAccessProfileDto[] Profiles { get; init; } = [];
    public bool OverlayAccess { get; init; }
}
