using System.Text.Json;
using MiviDex.Common.Config;
using MiviDex.Rpc.Contracts;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// The local copy of the active hosted workspace. <see cref="HostedWorkspaceClient"/> hands it the
/// workspace snapshot and then every change of the change stream in seq order; the mirror keeps the
/// hosted rows (with their revisions, which manual edits echo back) and projects them into the
/// read-side cache database that the local readers use while hosting.
/// A change stream gap raises <see cref="CatchUpRequired"/>; a change that cannot be read raises
/// <see cref="SnapshotRequired"/>.
/// </summary>
public sealed class HostedWorkspaceMirror
{
    private static readonly JsonSerializerOptions PayloadOptions = new(JsonSerializerDefaults.Web);

    private readonly HostedCacheDatabase? _cache;
    private readonly HostedModeConfig? _modeConfig;
    private readonly ILogger<HostedWorkspaceMirror> _logger;
    private readonly object _gate = new();

    private readonly Dictionary<long, HostedTeamDto> _teams = new();
    private readonly Dictionary<long, HostedMemberDto> _members = new();
    private readonly Dictionary<long, HostedSeasonDto> _seasons = new();
    private readonly Dictionary<(long SeasonId, long TeamId), HostedTeamSeasonScoreDto> _scores = new();
    private readonly Dictionary<long, HostedMatchDto> _matches = new();
    private readonly Dictionary<long, HostedGameDto> _games = new();
    private readonly Dictionary<long, HostedDraftEventDto> _draftEvents = new();
    private readonly Dictionary<(long GameId, HostedPostGameDataType DataType), HostedPostGameDto> _postGames = new();

    private long _lastAppliedSeq;
    private uint? _focusedMatchId;

    public HostedWorkspaceMirror(
        ILogger<HostedWorkspaceMirror> logger,
        HostedCacheDatabase? cache = null,
        HostedModeConfig? modeConfig = null)
    {
        _logger = logger;
        _cache = cache;
        _modeConfig = modeConfig;
    }

    /// <summary>The seq of the last snapshot or change applied; the change stream resumes after it.</summary>
    public long LastAppliedSeq
    {
        get { lock (_gate) return _lastAppliedSeq; }
    }

    /// <summary>The match that live capture writes into, or null.</summary>
    public uint? FocusedMatchId
    {
        get { lock (_gate) return _focusedMatchId; }
    }

    /// <summary>True when the workspace holds no team, season or match.</summary>
    public bool IsProjectionEmpty
    {
        get
        {
            lock (_gate)
            {
                return !_teams.Values.Any(t => !t.IsDeleted)
                    && !_seasons.Values.Any(s => !s.IsDeleted)
                    && !_matches.Values.Any(m => !m.IsDeleted);
            }
        }
    }

    /// <summary>Raised when the local copy cannot be continued and a fresh snapshot is needed.</summary>
    public event EventHandler? SnapshotRequired;

    /// <summary>Raised when changes were skipped; the stream has to be reopened from <see cref="LastAppliedSeq"/>.</summary>
    public event EventHandler? CatchUpRequired;

    /// <summary>Raised with the new focused match (null when focus is cleared).</summary>
    public event Action<uint?>? FocusedMatchChanged;

    /// <summary>
    /// Replaces the whole copy with the snapshot and rebuilds the cache database from it. The
    /// persisted focus is restored when its match exists; a focus whose match is gone is cleared.
    /// </summary>
    public void ApplySnapshot(HostedSnapshotDto snapshot)
    {
        bool focusChanged;
        uint? focus;
        lock (_gate)
        {
            _teams.Clear();
            _members.Clear();
            _seasons.Clear();
            _scores.Clear();
            _matches.Clear();
            _games.Clear();
            _draftEvents.Clear();
            _postGames.Clear();
            foreach (var t in snapshot.Teams) _teams[t.TeamId] = t;
            foreach (var m in snapshot.Members) _members[m.MemberId] = m;
            foreach (var s in snapshot.Seasons) _seasons[s.SeasonId] = s;
            foreach (var s in snapshot.TeamSeasonScores) _scores[(s.SeasonId, s.TeamId)] = s;
            foreach (var m in snapshot.Matches) _matches[m.MatchId] = m;
            foreach (var g in snapshot.Games) _games[g.GameId] = g;
            foreach (var e in snapshot.DraftEvents) _draftEvents[e.EventId] = e;
            foreach (var p in snapshot.PostGames) _postGames[(p.GameId, p.DataType)] = p;
            _lastAppliedSeq = snapshot.WorkspaceSeq;

            var wanted = _focusedMatchId ?? _modeConfig?.FocusedMatchId;
            focus = wanted is { } id && MatchExists(id) ? id : null;
            focusChanged = focus != _focusedMatchId;
            _focusedMatchId = focus;

            _cache?.RebuildFromSnapshot(snapshot);
        }

        if (focusChanged)
        {
            FocusedMatchChanged?.Invoke(focus);
        }
    }

    /// <summary>
    /// Applies one change of the stream. Changes at or below <see cref="LastAppliedSeq"/> were
    /// already applied and are skipped; a change past the next seq means some were missed.
    /// </summary>
    public void ApplyChange(HostedChangeDto change)
    {
        var raiseCatchUp = false;
        var raiseSnapshot = false;
        var focusCleared = false;
        lock (_gate)
        {
            if (change.Seq <= _lastAppliedSeq)
            {
                return;
            }

            if (change.Seq != _lastAppliedSeq + 1)
            {
                _logger.LogInformation("[HostedMirror] Change {Seq} arrived after {Last}; catching up", change.Seq, _lastAppliedSeq);
                raiseCatchUp = true;
            }
            else
            {
                try
                {
                    focusCleared = Apply(change);
                    _lastAppliedSeq = change.Seq;
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "[HostedMirror] Change {Seq} ({Type} {Op}) could not be applied; a snapshot is needed",
                        change.Seq, change.EntityType, change.Operation);
                    raiseSnapshot = true;
                }
            }
        }

        if (raiseCatchUp) CatchUpRequired?.Invoke(this, EventArgs.Empty);
        if (raiseSnapshot) SnapshotRequired?.Invoke(this, EventArgs.Empty);
        if (focusCleared) FocusedMatchChanged?.Invoke(null);
    }

    /// <summary>Applies one change under the gate. Returns true when it deleted the focused match.</summary>
    private bool Apply(HostedChangeDto change)
    {
        var delete = string.Equals(change.Operation, "delete", StringComparison.OrdinalIgnoreCase)
            || string.Equals(change.Operation, "deleted", StringComparison.OrdinalIgnoreCase);
        var type = change.EntityType.Replace("_", "").Replace("-", "").ToLowerInvariant();
        switch (type)
        {
            case "team":
                if (delete) { _teams.Remove(change.EntityId); _cache?.RemoveTeam(change.EntityId); }
                else { var t = Read<HostedTeamDto>(change); _teams[t.TeamId] = t; Upsert(t.IsDeleted, () => _cache?.UpsertTeam(t), () => _cache?.RemoveTeam(t.TeamId)); }
                return false;
            case "member":
                if (delete) { _members.Remove(change.EntityId); _cache?.RemoveMember(change.EntityId); }
                else { var m = Read<HostedMemberDto>(change); _members[m.MemberId] = m; Upsert(m.IsDeleted, () => _cache?.UpsertMember(m), () => _cache?.RemoveMember(m.MemberId)); }
                return false;
            case "season":
                if (delete) { _seasons.Remove(change.EntityId); _cache?.RemoveSeason(change.EntityId); }
                else { var s = Read<HostedSeasonDto>(change); _seasons[s.SeasonId] = s; Upsert(s.IsDeleted, () => _cache?.UpsertSeason(s), () => _cache?.RemoveSeason(s.SeasonId)); }
                return false;
            case "teamseasonscore":
            {
                var s = Read<HostedTeamSeasonScoreDto>(change);
                if (delete) { _scores.Remove((s.SeasonId, s.TeamId)); _cache?.RemoveTeamSeasonScore(s.SeasonId, s.TeamId); }
                else { _scores[(s.SeasonId, s.TeamId)] = s; _cache?.UpsertTeamSeasonScore(s); }
                return false;
            }
            case "match":
            {
                var gone = delete;
                if (delete) { _matches.Remove(change.EntityId); _cache?.RemoveMatch(change.EntityId); }
                else
                {
                    var m = Read<HostedMatchDto>(change);
                    _matches[m.MatchId] = m;
                    gone = m.IsDeleted;
                    Upsert(m.IsDeleted, () => _cache?.UpsertMatch(m), () => _cache?.RemoveMatch(m.MatchId));
                }
                if (gone && _focusedMatchId == (uint)change.EntityId)
                {
                    _focusedMatchId = null;
                    return true;
                }
                return false;
            }
            case "game":
                if (delete) { _games.Remove(change.EntityId); _cache?.RemoveGame(change.EntityId); }
                else { var g = Read<HostedGameDto>(change); _games[g.GameId] = g; Upsert(g.IsDeleted, () => _cache?.UpsertGame(g), () => _cache?.RemoveGame(g.GameId)); }
                return false;
            case "draftevent":
                if (delete) { _draftEvents.Remove(change.EntityId); _cache?.RemoveDraftEvent(change.EntityId); }
                else { var e = Read<HostedDraftEventDto>(change); _draftEvents[e.EventId] = e; Upsert(e.IsDeleted, () => _cache?.UpsertDraftEvent(e), () => _cache?.RemoveDraftEvent(e.EventId)); }
                return false;
            case "postgame":
            {
                var p = Read<HostedPostGameDto>(change);
                if (delete || p.IsDeleted) { _postGames.Remove((p.GameId, p.DataType)); _cache?.RemovePostGame(p.GameId, (int)p.DataType); }
                else { _postGames[(p.GameId, p.DataType)] = p; _cache?.ReplacePostGame(p); }
                return false;
            }
            default:
                // Other entity kinds (assets, leases) are not part of the projection; their seq is
                // still consumed so the stream stays contiguous.
                return false;
        }
    }

    private static void Upsert(bool isDeleted, Action upsert, Action remove)
    {
        if (isDeleted) remove();
        else upsert();
    }

    private static T Read<T>(HostedChangeDto change) =>
        JsonSerializer.Deserialize<T>(change.PayloadJson, PayloadOptions)
        ?? throw new JsonException($"Empty payload for {change.EntityType} change {change.Seq}");

    private bool MatchExists(uint matchId) => _matches.TryGetValue(matchId, out var m) && !m.IsDeleted;

    /// <summary>Sets the match live capture writes into; a match the workspace doesn't hold clears the focus.</summary>
    public void SetFocusedMatch(uint? matchId)
    {
        bool changed;
        uint? focus;
        lock (_gate)
        {
            focus = matchId is { } id && MatchExists(id) ? id : null;
            changed = focus != _focusedMatchId;
            _focusedMatchId = focus;
        }

        if (changed)
        {
            FocusedMatchChanged?.Invoke(focus);
        }
    }

    public HostedTeamDto? GetTeamDto(uint teamId)
    {
        lock (_gate) return _teams.TryGetValue(teamId, out var t) && !t.IsDeleted ? t : null;
    }

    public HostedMemberDto? GetMemberDto(uint memberId)
    {
        lock (_gate) return _members.TryGetValue(memberId, out var m) && !m.IsDeleted ? m : null;
    }

    public HostedSeasonDto? GetSeasonDto(uint seasonId)
    {
        lock (_gate) return _seasons.TryGetValue(seasonId, out var s) && !s.IsDeleted ? s : null;
    }

    public HostedMatchDto? GetMatchDto(uint matchId)
    {
        lock (_gate) return _matches.TryGetValue(matchId, out var m) && !m.IsDeleted ? m : null;
    }

    public HostedGameDto? GetGameDto(uint gameId)
    {
        lock (_gate) return _games.TryGetValue(gameId, out var g) && !g.IsDeleted ? g : null;
    }

    public string? GetMatchName(uint matchId) => GetMatchDto(matchId)?.Name;

    /// <summary>The workspace's matches, by date and id.</summary>
    public IReadOnlyList<HostedMirrorMatch> GetMatches()
    {
        lock (_gate)
        {
            return _matches.Values
                .Where(m => !m.IsDeleted)
                .OrderBy(m => m.DateTicks).ThenBy(m => m.MatchId)
                .Select(m => new HostedMirrorMatch(
                    (uint)m.MatchId,
                    m.Name,
                    m.LifecycleState is HostedMatchLifecycle.Completed or HostedMatchLifecycle.Abandoned,
                    m.IsActive))
                .ToList();
        }
    }

    /// <summary>
    /// The PUUIDs and Riot ID tokens (<see cref="RiotIdToken"/>) of the members of the match's
    /// teams, for comparing the live lobby with the match.
    /// </summary>
    public (IReadOnlySet<Guid> Puuids, IReadOnlySet<string> RiotIds) GetMatchRosterIdentities(uint matchId)
    {
        var puuids = new HashSet<Guid>();
        var riotIds = new HashSet<string>(StringComparer.Ordinal);
        lock (_gate)
        {
            if (!_matches.TryGetValue(matchId, out var match) || match.IsDeleted)
            {
                return (puuids, riotIds);
            }

            var teamIds = match.Teams.Select(t => t.TeamId).ToHashSet();
            foreach (var member in _members.Values.Where(m => !m.IsDeleted && teamIds.Contains(m.TeamId)))
            {
                var puuid = HostedEntityHydration.ParseGuid(member.Puuid);
                if (puuid != Guid.Empty) puuids.Add(puuid);
                if (!string.IsNullOrWhiteSpace(member.Alias)) riotIds.Add(RiotIdToken(member.Alias, member.Tag));
            }
        }

        return (puuids, riotIds);
    }

    /// <summary>
    /// A Riot ID as one comparable token: name and tag trimmed, lower-cased, joined by '#'.
    /// </summary>
    public static string RiotIdToken(string? name, string? tag) =>
        $"{(name ?? "").Trim().ToLowerInvariant()}#{(tag ?? "").Trim().ToLowerInvariant()}";
}
