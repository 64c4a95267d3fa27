using System;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;
using NordeTecIPC.LeagueBroadcast.Cinematics;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Snapshot of the brush remote session returned by every brush_remote call that reports status.
/// </summary>
public sealed class BrushSessionStatusDto
{
    public bool Running { get; init; }
    public AccessCodeDto? AccessCode { get; init; }
    public string? RelayUrl { get; init; }
    public string? RelayError { get; init; }
    public string? BrushProjectId { get; init; }
    public string? BrushProjectName { get; init; }
    /// <summary>
    /// Counted apart from MemberCount, which the multi-user check reads instead.
    /// </summary>
    public int TunnelOwnerCount { get; init; }
    public DateTime? StartedAtUtc { get; init; }
    public bool AutoStartOnLogin { get; init; }
    public int MemberCount { get; init; }
    /// <summary>
    /// Capacity of the session; MemberCount is not checked against it here.
    /// </summary>
    public int MaxMembers { get; init; }
    /// <summary>
    /// Null when no member list is sent; IsMultiUser reads only MemberCount, never this array.
    /// </summary>
    public BrushRemoteMemberDto[]? Members { get; init; }
    /// <summary>
    /// True while the session has more than one registered member. Single-member
    /// sessions do not surface remote presence in the UI (matches pre-feature
    /// behavior).
    /// </summary>
    public bool IsMultiUser => MemberCount > 1;
}

/// <summary>
/// One joined brush remote member; the two UTC times record when it joined and when it was last
/// seen.
/// </summary>
public sealed class BrushRemoteMemberDto
{
    public string MemberId { get; init; } = "";
    public string DisplayName { get; init; } = "";
    public bool IsApi { get; init; }
    public DateTime JoinedAtUtc { get; init; }
    public DateTime LastSeenAtUtc { get; init; }
}
