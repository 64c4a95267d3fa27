/*
 * Sends manual edits of teams, members, seasons, matches, games and season scores to a hosted
 * workspace server, one mutation per public call. Each call first takes the focused workspace id
 * and usually reads the mirrored copy of the entity for its revision and unchanged fields. It then
 * builds a command with a fresh idempotency key and passes it through DispatchAsync. DispatchAsync
 * checks the connection, runs the client call, and turns transport errors and every unsuccessful
 * result into HostedManualWriteException. Icons given as data URLs or base64 are decoded, typed by
 * their leading bytes and uploaded to the asset cache before the command that references the new
 * asset id is sent.
 */
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Rpc.Contracts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// <see cref="IHostedManualGateway"/> implementation. Lazily resolves the hosted client,
/// mirror and asset cache from DI and sends one mutation per call.
/// </summary>
public sealed class HostedManualWriteGateway : IHostedManualGateway
{
    /// <summary>
    /// Used only to resolve the three services behind the lazy properties below.
    /// </summary>
    private readonly IServiceProvider _sp;
    private readonly ILogger<HostedManualWriteGateway>? _logger;

    /// <summary>
    /// Backing fields for the lazy properties; each is null until its property is first read, and
    /// the same instance is then reused.
    /// </summary>
    private HostedWorkspaceClient? _clientBacking;
    private HostedWorkspaceMirror? _mirrorBacking;
    private HostedAssetCache? _assetsBacking;

    public HostedManualWriteGateway(IServiceProvider serviceProvider, ILogger<HostedManualWriteGateway>? logger)
    {
        _sp = serviceProvider;
        _logger = logger;
    }

    /// <summary>
    /// The ??= resolves each service from the provider on first read and caches it, so constructing
    /// the gateway resolves none of them; a missing registration surfaces as an exception from
    /// GetRequiredService at the first call that needs that service.
    /// </summary>
    private HostedWorkspaceClient Client => _clientBacking ??= _sp.GetRequiredService<HostedWorkspaceClient>();
    private HostedWorkspaceMirror Mirror => _mirrorBacking ??= _sp.GetRequiredService<HostedWorkspaceMirror>();
    private HostedAssetCache Assets => _assetsBacking ??= _sp.GetRequiredService<HostedAssetCache>();

    /// <summary>
    /// Only the workspace id is checked here; connection and authentication are tested separately
    /// by EnsureOnline when a mutation is actually sent.
    /// </summary>
    public bool IsHostedManualWriteActive => Client.ActiveWorkspaceId != null;

    /// <summary>
    /// Always throws. The operation text is embedded in the message, and the code
    /// "unsupported_in_hosted" lets callers tell this refusal apart from server conflicts.
    /// </summary>
    public void ThrowUnsupported(string operation) =>
        throw new HostedManualWriteException("unsupported_in_hosted",
            $"'{operation}' is not yet supported in a hosted workspace. Switch this machine to local mode to edit it, or import the change.");

    // ---------- teams ----------

    public async Task<uint> RouteCreateTeamAsync(TeamWithMembers team)
    {
        // RequireWorkspace runs first in every route method, so with no focused workspace nothing
        // is read, uploaded or sent.
        var ws = RequireWorkspace();
        // On create there is no mirrored icon to keep, so any IconUri that is not a data URL
        // yields an empty asset id.
        var iconAssetId = await ResolveIconAssetIdAsync(team.IconUri).ConfigureAwait(false);
        // Create sends TeamId 0 and ExpectedRevision -1. Nullable colours and description are
        // flattened to 0 and an empty string because the command fields take plain values.
        var dto = await DispatchAsync(() => Client.CreateTeamAsync(new HostedTeamCommandDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("team-create"),
            ExpectedRevision = -1,
            TeamId = 0,
            Name = team.Name,
            Tag = team.Tag,
            Description = team.Description ?? "",
            IconAssetId = iconAssetId,
            IsActive = team.IsActive,
            PrimaryColor = team.PrimaryColor ?? 0,
            SecondaryColor = team.SecondaryColor ?? 0,
            TertiaryColor = team.TertiaryColor ?? 0,
            BackgroundColor = team.BackgroundColor ?? 0,
        })).ConfigureAwait(false);
        // The server-assigned EntityId is narrowed to uint for the caller.
        return (uint)dto.EntityId;
    }

    public async Task RouteUpdateTeamAsync(TeamWithMembers team)
    {
        var ws = RequireWorkspace();
        // The mirror supplies the revision this edit is based on and the current icon id. When the
        // team is not mirrored, -1 is sent as the expected revision, and the icon falls back to
        // empty unless a new data URL is given.
        var current = Mirror.GetTeamDto(team.TeamId);
        // preserved keeps the stored icon when the caller passes back a non-data value; for
        // example, IconUri "42" with a mirrored IconAssetId "17" sends "17", not "42".
        var iconAssetId = await ResolveIconAssetIdAsync(team.IconUri, preserved: current?.IconAssetId ?? "").ConfigureAwait(false);
        await DispatchAsync(() => Client.UpdateTeamAsync(new HostedTeamCommandDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("team-update"),
            ExpectedRevision = current?.Revision ?? -1,
            TeamId = team.TeamId,
            Name = team.Name,
            Tag = team.Tag,
            Description = team.Description ?? "",
            IconAssetId = iconAssetId,
            IsActive = team.IsActive,
            PrimaryColor = team.PrimaryColor ?? 0,
            SecondaryColor = team.SecondaryColor ?? 0,
            TertiaryColor = team.TertiaryColor ?? 0,
            BackgroundColor = team.BackgroundColor ?? 0,
        })).ConfigureAwait(false);
    }

    public async Task RouteDeleteTeamAsync(uint teamId)
    {
        var ws = RequireWorkspace();
        // Delete does not require a mirrored copy; without one, -1 goes as the expected revision.
        var current = Mirror.GetTeamDto(teamId);
        await DispatchAsync(() => Client.DeleteTeamAsync(new HostedTeamDeleteArgsDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("team-delete"),
            ExpectedRevision = current?.Revision ?? -1,
            TeamId = teamId,
        })).ConfigureAwait(false);
    }

    // ---------- team lifecycle / icon (patch from the mirrored dto) ----------

    public async Task RouteSetTeamActiveAsync(uint teamId, bool isActive)
    {
        var ws = RequireWorkspace();
        // Patch-style edit: unlike the full update, the team must be mirrored, and every field is
        // copied from the mirrored DTO so that only IsActive changes.
        var c = Mirror.GetTeamDto(teamId) ?? throw new HostedManualWriteException("entity_deleted", "Team no longer exists");
        await DispatchAsync(() => Client.UpdateTeamAsync(new HostedTeamCommandDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("team-active"),
            ExpectedRevision = c.Revision,
            TeamId = teamId,
            Name = c.Name,
            Tag = c.Tag,
            Description = c.Description,
            IconAssetId = c.IconAssetId,
            IsActive = isActive,
            PrimaryColor = c.PrimaryColor,
            SecondaryColor = c.SecondaryColor,
            TertiaryColor = c.TertiaryColor,
            BackgroundColor = c.BackgroundColor,
        })).ConfigureAwait(false);
    }

    public async Task<string?> RouteSetTeamIconAsync(uint teamId, string base64OrDataUrl)
    {
        var ws = RequireWorkspace();
        // The existence check comes before the upload, so a missing team causes no asset to be
        // uploaded.
        var c = Mirror.GetTeamDto(teamId) ?? throw new HostedManualWriteException("entity_deleted", "Team no longer exists");
        // The upload completes before the update is sent; the returned numeric id goes into the
        // command as its decimal string.
        var assetId = await UploadIconAsync(base64OrDataUrl).ConfigureAwait(false);
        await DispatchAsync(() => Client.UpdateTeamAsync(new HostedTeamCommandDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("team-icon"),
            ExpectedRevision = c.Revision,
            TeamId = teamId,
            Name = c.Name,
            Tag = c.Tag,
            Description = c.Description,
            IconAssetId = assetId.ToString(),
            IsActive = c.IsActive,
            PrimaryColor = c.PrimaryColor,
            SecondaryColor = c.SecondaryColor,
            TertiaryColor = c.TertiaryColor,
            BackgroundColor = c.BackgroundColor,
        })).ConfigureAwait(false);
        // Returns the local path the asset cache gives for the new asset, or an empty string when
        // it has none, so the result is not null despite the nullable return type.
        return Assets.ResolveIconPath(assetId) ?? "";
    }

    // ---------- members ----------

    public async Task<uint> RouteCreateMemberAsync(TeamMember member)
    {
        var ws = RequireWorkspace();
        var iconAssetId = await ResolveIconAssetIdAsync(member.IconUri).ConfigureAwait(false);
        // BuildMemberCommand shares the field mapping between create and update; create passes
        // member id 0 and revision -1.
        var dto = await DispatchAsync(() => Client.CreateMemberAsync(BuildMemberCommand(ws, member, "member-create",
            memberId: 0, expectedRevision: -1, iconAssetId: iconAssetId))).ConfigureAwait(false);
        return (uint)dto.EntityId;
    }

    public async Task RouteUpdateMemberAsync(TeamMember member)
    {
        var ws = RequireWorkspace();
        var current = Mirror.GetMemberDto(member.MemberId);
        // Same icon rule as for teams: a data URL is uploaded, and anything else keeps the
        // mirrored icon id, or empty when the member is not mirrored.
        var iconAssetId = await ResolveIconAssetIdAsync(member.IconUri, preserved: current?.IconAssetId ?? "").ConfigureAwait(false);
        await DispatchAsync(() => Client.UpdateMemberAsync(BuildMemberCommand(ws, member, "member-update",
            memberId: member.MemberId, expectedRevision: current?.Revision ?? -1, iconAssetId: iconAssetId))).ConfigureAwait(false);
    }

    public async Task RouteDeleteMemberAsync(uint memberId)
    {
        var ws = RequireWorkspace();
        var current = Mirror.GetMemberDto(memberId);
        await DispatchAsync(() => Client.DeleteMemberAsync(new HostedMemberDeleteArgsDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("member-delete"),
            ExpectedRevision = current?.Revision ?? -1,
            MemberId = memberId,
        })).ConfigureAwait(false);
    }

    // ---------- seasons ----------

    public async Task<uint> RouteCreateSeasonAsync(SeasonData season)
    {
        var ws = RequireWorkspace();
        // New seasons start with no icon and no teams; a null start or end date is sent as 0
        // ticks.
        var dto = await DispatchAsync(() => Client.CreateSeasonAsync(new HostedSeasonCommandDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("season-create"),
            ExpectedRevision = -1,
            SeasonId = 0,
            Name = season.SeasonName,
            StartDateTicks = season.StartDate?.Ticks ?? 0,
            EndDateTicks = season.EndDate?.Ticks ?? 0,
            IconAssetId = "",
            TeamIds = new List<long>(),
        })).ConfigureAwait(false);
        return (uint)dto.EntityId;
    }

    public async Task RouteUpdateSeasonAsync(SeasonData season)
    {
        var ws = RequireWorkspace();
        // The update copies IconAssetId and TeamIds from the mirror, so editing the name or dates
        // keeps them. If the season is not mirrored, both are sent empty.
        var current = Mirror.GetSeasonDto(season.SeasonId);
        await DispatchAsync(() => Client.UpdateSeasonAsync(new HostedSeasonCommandDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("season-update"),
            ExpectedRevision = current?.Revision ?? -1,
            SeasonId = season.SeasonId,
            Name = season.SeasonName,
            StartDateTicks = season.StartDate?.Ticks ?? 0,
            EndDateTicks = season.EndDate?.Ticks ?? 0,
            IconAssetId = current?.IconAssetId ?? "",
            TeamIds = current?.TeamIds ?? new List<long>(),
        })).ConfigureAwait(false);
    }

    public async Task RouteDeleteSeasonAsync(uint seasonId)
    {
        var ws = RequireWorkspace();
        var current = Mirror.GetSeasonDto(seasonId);
        await DispatchAsync(() => Client.DeleteSeasonAsync(new HostedSeasonDeleteArgsDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("season-delete"),
            ExpectedRevision = current?.Revision ?? -1,
            SeasonId = seasonId,
        })).ConfigureAwait(false);
    }

    // ---------- season lifecycle / icon ----------

    public async Task RouteSetSeasonActiveAsync(uint seasonId)
    {
        var ws = RequireWorkspace();
        // No expected revision or mirror lookup is involved; the command names only the season to
        // activate.
        await DispatchAsync(() => Client.SetSeasonActiveAsync(new HostedSeasonActivateDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("season-active"),
            SeasonId = seasonId,
        })).ConfigureAwait(false);
    }

    public async Task<string?> RouteSetSeasonIconAsync(uint seasonId, string base64OrDataUrl)
    {
        var ws = RequireWorkspace();
        // Like the team icon, this requires the mirrored season and copies its name, dates and
        // team ids, replacing only the icon.
        var c = Mirror.GetSeasonDto(seasonId) ?? throw new HostedManualWriteException("entity_deleted", "Season no longer exists");
        var assetId = await UploadIconAsync(base64OrDataUrl).ConfigureAwait(false);
        await DispatchAsync(() => Client.UpdateSeasonAsync(new HostedSeasonCommandDto
        {
            WorkspaceId = ws, IdempotencyKey = ManualKey("season-icon"),
            ExpectedRevision = c.Revision, SeasonId = seasonId, Name = c.Name,
            StartDateTicks = c.StartDateTicks, EndDateTicks = c.EndDateTicks,
            IconAssetId = assetId.ToString(), TeamIds = c.TeamIds,
        })).ConfigureAwait(false);
        return Assets.ResolveIconPath(assetId) ?? "";
    }

    // ---------- matches (results) ----------

    public async Task<uint> RouteCreateMatchAsync(MatchData match, IReadOnlyList<uint> teamIds)
    {
        // The order of teamIds becomes the stage positions, BestOf is the numeric value of
        // match.Type, and null optional ids and dates are sent as 0.
        var ws = RequireWorkspace();
        var dto = await DispatchAsync(() => Client.CreateMatchAsync(new HostedMatchCommandDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("match-create"),
            ExpectedRevision = -1,
            MatchId = 0,
            SeasonId = match.SeasonId ?? 0,
            BestOf = (int)match.Type,
            Name = match.Name ?? "",
            DateTicks = match.Date?.Ticks ?? 0,
            RuleSet = (HostedRuleSet)match.RuleSet,
            OnStage = match.OnStage,
            NextMatchId = (long)(match.NextMatchId ?? 0),
            WinnerNextMatchId = (long)(match.WinnerNextMatchId ?? 0),
            LoserNextMatchId = (long)(match.LoserNextMatchId ?? 0),
            Teams = BuildStagePositions(teamIds),
        })).ConfigureAwait(false);
        return (uint)dto.EntityId;
    }

    public Task RouteUpdateMatchAsync(MatchWithGamesAndTeams match)
        => SendMatchUpdateAsync(match, newBestOf: null, op: "match-update");

    public Task RouteUpdateMatchFormatAsync(MatchWithGamesAndTeams match, int bestOf)
        => SendMatchUpdateAsync(match, bestOf, op: "match-format");

    /// <summary>
    /// Sends a match metadata update. The hosted server derives the winner from the
    /// per-game results, so an explicitly chosen winner the server can't express is
    /// refused as a hard limitation (desktop-only) rather than silently dropped.
    /// </summary>
    private async Task SendMatchUpdateAsync(MatchWithGamesAndTeams match, int? newBestOf, string op)
    {
        var ws = RequireWorkspace();
        var current = Mirror.GetMatchDto(match.MatchId);
        // The winner the mirror knows; this is 0 when the match is not mirrored or has no winner.
        var effectiveWinner = current?.WinnerId ?? 0;
        // Any difference between the caller's winner and the mirrored one is refused through
        // ThrowUnsupported before anything is sent. For example, mirrored winner 5 with caller
        // winner 7 throws. A null caller winner with mirrored 0 passes, since both compare as 0.
        // With no mirrored copy, any nonzero winner throws.
        if ((match.WinnerId ?? 0) != effectiveWinner)
            ThrowUnsupported("setting a match winner manually (the winner is derived from the game results)");

        // BestOf prefers the explicit format argument, then the mirrored value, then match.Type,
        // so a plain update (newBestOf null) with mirrored 5 and Type 3 sends 5. Teams also come
        // from the mirror when present, so only RouteUpdateMatchTeamsAsync changes the team order;
        // the caller's own team list is used only when the match is not mirrored.
        await DispatchAsync(() => Client.UpdateMatchAsync(new HostedMatchCommandDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey(op),
            ExpectedRevision = current?.Revision ?? -1,
            MatchId = match.MatchId,
            SeasonId = match.SeasonId ?? 0,
            BestOf = newBestOf ?? current?.BestOf ?? (int)match.Type,
            Name = match.Name ?? "",
            DateTicks = match.Date?.Ticks ?? 0,
            RuleSet = (HostedRuleSet)match.RuleSet,
            OnStage = match.OnStage,
            NextMatchId = (long)(match.NextMatchId ?? 0),
            WinnerNextMatchId = (long)(match.WinnerNextMatchId ?? 0),
            LoserNextMatchId = (long)(match.LoserNextMatchId ?? 0),
            Teams = current?.Teams ?? BuildStagePositions(match.Teams.Select(t => t.TeamId).ToList()),
        })).ConfigureAwait(false);
    }

    public async Task RouteUpdateMatchTeamsAsync(uint matchId, IReadOnlyList<uint> teamIds)
    {
        var ws = RequireWorkspace();
        // Requires the mirrored match and echoes all of its metadata, changing only the team list.
        // BuildStagePositions uses each team's index as its stage position, so teamIds [12, 7]
        // becomes (12, 0) and (7, 1).
        var current = Mirror.GetMatchDto(matchId) ?? throw new HostedManualWriteException("entity_deleted", "Match no longer exists");
        await DispatchAsync(() => Client.UpdateMatchAsync(new HostedMatchCommandDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("match-teams"),
            ExpectedRevision = current.Revision,
            MatchId = matchId,
            SeasonId = current.SeasonId,
            BestOf = current.BestOf,
            Name = current.Name,
            DateTicks = current.DateTicks,
            RuleSet = current.RuleSet,
            OnStage = current.OnStage,
            NextMatchId = current.NextMatchId,
            WinnerNextMatchId = current.WinnerNextMatchId,
            LoserNextMatchId = current.LoserNextMatchId,
            Teams = BuildStagePositions(teamIds),
        })).ConfigureAwait(false);
    }

    public async Task RouteDeleteMatchAsync(uint matchId)
    {
        var ws = RequireWorkspace();
        // Delete tolerates a match missing from the mirror and sends -1 as the expected revision.
        var current = Mirror.GetMatchDto(matchId);
        await DispatchAsync(() => Client.DeleteMatchAsync(new HostedMatchDeleteArgsDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("match-delete"),
            ExpectedRevision = current?.Revision ?? -1,
            MatchId = matchId,
        })).ConfigureAwait(false);
    }

    // ---------- scoreboard (echo the mirrored values, changing only the edited field) ----------

    public Task RouteSetGameCompleteAsync(uint gameId, bool isComplete)
        => UpdateGameEchoAsync(gameId, "game-complete", g => g.IsComplete = isComplete);

    /// <summary>
    /// A null date is sent as 0 ticks.
    /// </summary>
    public Task RouteSetGameDateAsync(uint gameId, DateTime? date)
        => UpdateGameEchoAsync(gameId, "game-date", g => g.GameDateTicks = date?.Ticks ?? 0);

    private async Task UpdateGameEchoAsync(uint gameId, string op, Action<HostedGameUpdateDto> edit)
    {
        var ws = RequireWorkspace();
        // The game must be mirrored. Its patch, time, completion and date are copied, so the
        // command repeats the current values.
        var c = Mirror.GetGameDto(gameId) ?? throw new HostedManualWriteException("entity_deleted", "Game no longer exists");
        var command = new HostedGameUpdateDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey(op),
            ExpectedRevision = c.Revision,
            GameId = gameId,
            Patch = c.Patch,
            GameTimeSeconds = c.GameTimeSeconds,
            IsComplete = c.IsComplete,
            GameDateTicks = c.GameDateTicks,
            LeaseEpoch = 0,
        };
        // The edit delegate runs after the echo is built, so it overrides exactly the one field it
        // sets. It runs before dispatch, so the change is part of the command that is sent.
        edit(command);
        await DispatchAsync(() => Client.UpdateGameAsync(command)).ConfigureAwait(false);
    }

    public async Task RouteSetTeamSeasonScoreAsync(uint seasonId, uint teamId, uint wins, uint losses)
    {
        var ws = RequireWorkspace();
        // The score is sent without a mirror read, and ExpectedRevision is always -1 for this
        // command.
        await DispatchAsync(() => Client.SetTeamSeasonScoreAsync(new HostedTeamSeasonScoreCommandDto
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey("team-season-score"),
            ExpectedRevision = -1,
            SeasonId = seasonId,
            TeamId = teamId,
            Wins = wins,
            Losses = losses,
        })).ConfigureAwait(false);
    }

    // ---------- small helpers ----------

    private static List<HostedMatchTeamDto> BuildStagePositions(IReadOnlyList<uint> teamIds)
        => teamIds.Select((t, i) => new HostedMatchTeamDto { TeamId = t, StagePosition = i }).ToList();

    /// <summary>
    /// A Guid.Empty PUUID is sent as an empty string and any other in the default hyphenated Guid
    /// format. A null display name or stream URL becomes an empty string, and Role is converted by
    /// numeric cast.
    /// </summary>
    private HostedMemberCommandDto BuildMemberCommand(string ws, TeamMember member, string op, long memberId, long expectedRevision, string iconAssetId) =>
        new()
        {
            WorkspaceId = ws,
            IdempotencyKey = ManualKey(op),
            ExpectedRevision = expectedRevision,
            MemberId = memberId,
            TeamId = member.TeamId,
            Alias = member.Alias,
            Puuid = member.PUUID == Guid.Empty ? "" : member.PUUID.ToString(),
            IsActive = member.IsActive,
            Tag = member.Tag,
            IconAssetId = iconAssetId,
            Role = (HostedTeamMemberRole)member.Role,
            FamilyName = member.FamilyName,
            GivenName = member.GivenName,
            DisplayName = member.DisplayName ?? "",
            VideoStreamUrl = member.VideoStreamUrl ?? "",
        };

    /// <summary>
    /// Throws with code "error" instead of returning null, so callers can use the id without
    /// further checks.
    /// </summary>
    private string RequireWorkspace() =>
        Client.ActiveWorkspaceId ?? throw new HostedManualWriteException("error", "No hosted workspace is focused");

    private void EnsureOnline()
    {
        // Both conditions must hold; being connected but unauthenticated counts as offline.
        if (!Client.IsConnected || !Client.IsAuthenticated)
            throw new HostedManualWriteException("offline", "You are offline. Manual edits require a live connection to the hosted server.");
    }

    private async Task<HostedMutationResultDto> DispatchAsync(Func<Task<HostedMutationResultDto>> call)
    {
        // The connection is checked here, after any icon upload the caller already did and before
        // the remote call.
        EnsureOnline();
        HostedMutationResultDto dto;
        try
        {
            dto = await call().ConfigureAwait(false);
        }
        catch (HostedManualWriteException)
        {
            // A HostedManualWriteException from the call passes through unchanged, so its specific
            // code is not replaced by the generic wrapper.
            throw;
        }
        catch (Exception ex)
        {
            // Any other exception is logged with its details and replaced by a generic message;
            // the thrown exception does not carry the original as its inner exception.
            _logger?.LogWarning(ex, "[HostedManual] Mutation failed");
            throw new HostedManualWriteException("error", "The hosted server could not be reached. The edit was not saved.");
        }

        // Only a successful result passes. Every refusal, including unknown conflict codes, becomes
        // an exception.
        if (dto.Success)
            return dto;
        // A refused result never returns; MapConflict translates its code.
        throw MapConflict(dto.ConflictCode, dto.Message, dto.EntityRevision);
    }

    /// <summary>
    /// Maps server conflict codes to the codes and messages shown to users. Only stale_revision
    /// keeps the entity's latest revision. Server messages are used when non-empty for
    /// stale_revision, validation_failed and unknown codes, while entity_deleted and the access
    /// errors use fixed text. server_read_only is reported as missing_workspace_access. An unknown
    /// code becomes "error", with the code itself as the message when the server message is empty.
    /// </summary>
    private static HostedManualWriteException MapConflict(string code, string message, long latestRevision) => code switch
    {
        "stale_revision" => new HostedManualWriteException("stale_revision", string.IsNullOrEmpty(message) ? "This item was changed elsewhere. Refresh and try again." : message, latestRevision),
        "entity_deleted" => new HostedManualWriteException("entity_deleted", "This item no longer exists."),
        "validation_failed" => new HostedManualWriteException("validation_failed", string.IsNullOrEmpty(message) ? "The change was rejected as invalid." : message),
        "missing_workspace_access" or "server_read_only" => new HostedManualWriteException("missing_workspace_access", "You do not have write access to this workspace."),
        _ => new HostedManualWriteException("error", string.IsNullOrEmpty(message) ? code : message),
    };

    /// <summary>
    /// Resolves the wire "icon" value to a hosted asset id. A data URL is uploaded and
    /// replaced by its decimal asset id; any other value (a previously stored id or empty)
    /// is preserved as-is.
    /// </summary>
    private async Task<string> ResolveIconAssetIdAsync(string? iconUri, string preserved = "")
    {
        // The prefix test ignores case, so "DATA:image/png,..." is uploaded too. Null and any
        // other value return preserved unchanged.
        if (iconUri != null && iconUri.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
        {
            var assetId = await UploadIconAsync(iconUri).ConfigureAwait(false);
            return assetId.ToString();
        }

        return preserved;
    }

    private async Task<long> UploadIconAsync(string base64OrDataUrl)
    {
        // Decoding errors are thrown as validation_failed before the try, so they are not
        // rewritten into the upload failure message.
        var (bytes, mime) = DecodeImage(base64OrDataUrl);
        try
        {
            return await Assets.UploadAsync(bytes, mime).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // Any failure from the asset cache is logged and replaced by a generic error; the
            // image was already decoded and typed at this point.
            _logger?.LogWarning(ex, "[HostedManual] Icon upload failed");
            throw new HostedManualWriteException("error", "Could not upload the image to the hosted store.");
        }
    }

    /// <summary>
    /// Resolves an image to its raw bytes and MIME type. Accepts a <c>data:</c> URL or bare
    /// base64, sniffing PNG/JPEG/GIF/WEBP from the decoded bytes and falling back to any
    /// MIME declared in the data URL.
    /// </summary>
    private static (byte[] Bytes, string Mime) DecodeImage(string input)
    {
        // headerMime stays null for bare base64, so such input is accepted only when its bytes
        // match a known image format.
        string? headerMime = null;
        var base64 = input;
        if (input.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
        {
            var comma = input.IndexOf(',');
            if (comma < 0)
                throw new HostedManualWriteException("validation_failed", "Malformed image data.");
            // Example: "data:image/png;base64,AAAA" gives the header "image/png;base64" (from
            // index 5, just after "data:", up to the comma), headerMime "image/png", and "AAAA" as
            // the base64 text.
            var header = input[5..comma]; // "image/png;base64"
            headerMime = header.Split(';')[0];
            base64 = input[(comma + 1)..];
        }

        byte[] bytes;
        try
        {
            // Trim drops surrounding whitespace; anything invalid inside the text makes
            // Convert.FromBase64String throw FormatException.
            bytes = Convert.FromBase64String(base64.Trim());
        }
        catch (FormatException)
        {
            throw new HostedManualWriteException("validation_failed", "The image is not valid base64.");
        }

        var sniffed = SniffMime(bytes);
        // The sniffed type wins over the declared one, so a data URL declaring image/png that
        // holds JPEG bytes is uploaded as image/jpeg. The declared type is used only when the
        // bytes match none of the four formats.
        var mime = sniffed ?? headerMime ?? "";
        if (mime.Length == 0)
            throw new HostedManualWriteException("validation_failed", "Unsupported image format.");
        return (bytes, mime);
    }

    private static string? SniffMime(byte[] b)
    {
        // Compares the leading signature bytes for each format in turn. The length guards keep
        // every index in range, and input that matches no format returns null.
        if (b.Length >= 8 && b[0] == 0x89 && b[1] == 0x50 && b[2] == 0x4E && b[3] == 0x47) return "image/png";
        if (b.Length >= 3 && b[0] == 0xFF && b[1] == 0xD8 && b[2] == 0xFF) return "image/jpeg";
        if (b.Length >= 4 && b[0] == 0x47 && b[1] == 0x49 && b[2] == 0x46 && b[3] == 0x38) return "image/gif";
        if (b.Length >= 12 && b[0] == 0x52 && b[1] == 0x49 && b[2] == 0x46 && b[3] == 0x46 &&
            b[8] == 0x57 && b[9] == 0x45 && b[10] == 0x42 && b[11] == 0x50) return "image/webp";
        return null;
    }

    /// <summary>
    /// Each call yields a new key, such as "manual:team-update:" followed by the 32 hex digits of a
    /// Guid in "N" format, so every command carries a distinct key even when two edits are
    /// identical.
    /// </summary>
    private static string ManualKey(string op) => $"manual:{op}:{Guid.NewGuid():N}";
}
