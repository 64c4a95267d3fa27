using System.Text.Json;
using MiviDex.Common;
using MiviDex.Common.Data;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Team;
using MiviDex.GameLib.Pregame.Data;
using MiviDex.GameLib.Pregame.Lcu;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.Pregame.State;

/// <summary>
/// Follows the League client once enabled: keeps LcuState current and, while the client is in
/// champion select, feeds its session into ChampSelectState. While champion select is mocked the
/// client's session is not applied. A completed champion select is stored as the current game's
/// draft.
/// </summary>
public class PreGameController : IDisposable
{
    private const string ChampSelectPhase = "ChampSelect";

    private readonly ILogger<PreGameController> _logger;
    private readonly LeagueClientApi _client;
    private readonly LcuState _lcuState;
    private readonly ChampSelectState _champSelectState;
    private readonly AppStateContext _appCtx;
    private readonly GameDatabase _gameDb;
    private readonly object _lock = new();
    private CancellationTokenSource? _cts;
    private Dictionary<int, SimpleChampionData>? _champions;

    public PreGameController(ILogger<PreGameController> logger, LeagueClientApi client, LcuState lcuState, ChampSelectState champSelectState, AppStateContext appCtx, GameDatabase gameDb)
    {
        _gameDb = gameDb;
        _logger = logger;
        _client = client;
        _lcuState = lcuState;
        _champSelectState = champSelectState;
        _appCtx = appCtx;
    }

    public bool IsEnabled => _cts is not null;

    /// <summary>
    /// Starts reading the client in the background; a second call does nothing.
    /// </summary>
    public void Enable()
    {
        // Enable and Disable share this lock, so only one loop and one token source exist at a
        // time.
        lock (_lock)
        {
            if (_cts is not null)
            {
                return;
            }
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            // The task is not awaited, so RunAsync handles its own errors. Disable followed by
            // Enable starts a fresh loop with a new token.
            _ = Task.Run(() => RunAsync(token), token);
        }
        _logger.LogInformation("Pre-game controller enabled");
    }

    public void Disable()
    {
        lock (_lock)
        {
            // Cancelling ends RunAsync at its next check or during its delay.
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = null;
        }
    }

    private async Task RunAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                await PollAsync(ct);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                return;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error reading champion select from the League client");
            }

            try
            {
                // The delay follows failed polls too, so a failing client is not polled in a tight
                // loop.
                await Task.Delay(_client.PollIntervalMs, ct);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }

    /// <summary>
    /// One read of the client.
    /// </summary>
    public async Task PollAsync(CancellationToken ct = default)
    {
        // Phase is null when the client is not configured or gives no phase, and LcuState then
        // reads as not connected.
        var phase = _client.IsConfigured ? await _client.GetGameflowPhaseAsync(ct) : null;
        _lcuState.Set(phase is not null, phase);

        if (phase == ChampSelectPhase)
        {
            var session = await _client.GetChampSelectSessionAsync(ct);
            // While champion select is mocked, the client's session is not applied. The method
            // still returns here, so the mock is not ended either.
            if (session is { ValueKind: JsonValueKind.Object } && !_appCtx.IsMockingChampionSelect())
            {
                // The champion list is fetched once and kept. If the fetch yields null, it is
                // tried again on the next poll.
                _champions ??= await _client.GetChampionsAsync(ct);
                var state = ReadSession(session.Value);
                // The current game's teams play blue (its first team) and red (its second).
                var game = await _gameDb.GetCurrentGameAsync();
                state.BlueTeam.MetaData = ToMetaData(game?.Teams.ElementAtOrDefault(0));
                state.RedTeam.MetaData = ToMetaData(game?.Teams.ElementAtOrDefault(1));
                _champSelectState.Update(state, false);
            }
            return;
        }

        // Leaving champion select ends the client's state; the mock ends only by StopMocking.
        if (_champSelectState.Current is { } last && !_champSelectState.IsMock)
        {
            // Only a move to GameStart or InProgress counts as completed. Any other phase, or
            // none, ends it as not completed and stores no draft.
            bool completed = phase is "GameStart" or "InProgress";
            _champSelectState.End(completed);
            if (completed)
            {
                // last was captured before End cleared Current.
                await SaveDraftAsync(last);
            }
        }
    }

    /// <summary>
    /// Stores the picks (in lane order) and bans of a completed champion select as the draft of
    /// the current game, for each side whose team plays in that game.
    /// </summary>
    private async Task SaveDraftAsync(ChampSelectStateData draft)
    {
        var game = await _gameDb.GetCurrentGameAsync();
        if (game is null)
        {
            return;
        }

        // Keyed by team id. A side without metadata, or whose team is not in the current game, is
        // left out.
        var picks = new Dictionary<uint, IEnumerable<string>>();
        var bans = new Dictionary<uint, List<string>>();
        foreach (var team in new[] { draft.BlueTeam, draft.RedTeam })
        {
            if (team.MetaData is not { } meta || game.Teams.All(t => t.TeamId != meta.TeamId))
            {
                continue;
            }
            // Only locked slots with a champion count, kept in slot order. That order is lane
            // order, because ReadSession assigns lanes by cell order.
            picks[meta.TeamId] = team.Slots.Where(s => s.IsLocked && s.Champion is not null).Select(s => s.Champion!.Alias).ToList();
            bans[meta.TeamId] = team.Bans.Where(b => b.Champion is not null).Select(b => b.Champion!.Alias).ToList();
        }

        // When no side matched, neither picks nor bans are written.
        if (picks.Count == 0)
        {
            return;
        }
        await _gameDb.SetPicksInLaneOrderInGameAsync(game.GameId, picks);
        await _gameDb.SetBansInGameAsync(game.GameId, bans);
        _logger.LogInformation("Stored the draft of game {GameId}", game.GameId);
    }

    /// <summary>
    /// Maps the client's session: members of team 1 are blue, of team 2 red, in cell order; the
    /// pick actions tell locked picks and the player picking, the ban actions the bans in order.
    /// </summary>
    private ChampSelectStateData ReadSession(JsonElement session)
    {
        var state = new ChampSelectStateData { IsActive = true, IsConnected = true };
        var cellIsBlue = new Dictionary<long, bool>();
        var slotByCell = new Dictionary<long, ChampionSelectSlot>();

        foreach (var (teamProperty, fallbackBlue) in new[] { ("myTeam", true), ("theirTeam", false) })
        {
            if (!session.TryGetProperty(teamProperty, out var members) || members.ValueKind != JsonValueKind.Array)
            {
                continue;
            }
            // Members are sorted by cellId so slot index follows cell order, and the lane below is
            // taken from that index.
            foreach (var member in members.EnumerateArray().OrderBy(m => GetLong(m, "cellId")))
            {
                var side = GetLong(member, "team");
                // Team 1 is blue and team 2 red. A missing or zero team falls back to myTeam as
                // blue and theirTeam as red.
                bool isBlue = side == 0 ? fallbackBlue : side == 1;
                var team = isBlue ? state.BlueTeam : state.RedTeam;
                var championId = (int)GetLong(member, "championId");
                var intentId = (int)GetLong(member, "championPickIntent");
                // Lane is the slot's index capped at Support, so any member past the fifth also
                // gets Support. The chosen champion wins over the pick intent.
                var slot = new ChampionSelectSlot
                {
                    Player = GetString(member, "puuid"),
                    PlayerName = GetString(member, "gameName"),
                    Lane = (Lane)Math.Min(team.Slots.Count, (int)Lane.Support),
                    Champion = GetChampion(championId > 0 ? championId : intentId)
                };
                team.Slots.Add(slot);
                var cellId = GetLong(member, "cellId");
                // Actions find their slot and side through the cell. A repeated cellId overwrites
                // the earlier entry.
                cellIsBlue[cellId] = isBlue;
                slotByCell[cellId] = slot;
            }
        }

        if (session.TryGetProperty("actions", out var actionGroups) && actionGroups.ValueKind == JsonValueKind.Array)
        {
            // Actions arrive as an array of groups. Groups that are not arrays are skipped.
            foreach (var action in actionGroups.EnumerateArray()
                         .Where(g => g.ValueKind == JsonValueKind.Array)
                         .SelectMany(g => g.EnumerateArray()))
            {
                var cellId = GetLong(action, "actorCellId");
                bool completed = action.TryGetProperty("completed", out var c) && c.ValueKind == JsonValueKind.True;
                bool inProgress = action.TryGetProperty("isInProgress", out var p) && p.ValueKind == JsonValueKind.True;
                var championId = (int)GetLong(action, "championId");

                switch (GetString(action, "type"))
                {
                    // Pick actions for an unknown cell are ignored. The |= keeps a slot locked or
                    // active once any of its pick actions says so.
                    case "pick" when slotByCell.TryGetValue(cellId, out var slot):
                        slot.IsLocked |= completed;
                        slot.IsActive |= inProgress;
                        if (championId > 0)
                        {
                            slot.Champion = GetChampion(championId);
                        }
                        break;
                    case "ban":
                        // A ban from an unknown cell goes to blue. Every ban action adds an entry,
                        // even before it starts, so ban indices stay stable between reads for the
                        // diff in ChampSelectState. Only a completed ban shows its champion.
                        var team = cellIsBlue.GetValueOrDefault(cellId, true) ? state.BlueTeam : state.RedTeam;
                        team.Bans.Add(new ChampionSelectBan
                        {
                            Champion = completed && championId > 0 ? GetChampion(championId) : null,
                            IsActive = inProgress
                        });
                        break;
                }
            }
        }

        if (session.TryGetProperty("timer", out var timer) && timer.ValueKind == JsonValueKind.Object)
        {
            state.Phase = GetString(timer, "phase");
            // TimeLeft is 0 when the timer has no numeric value.
            state.TimeLeft = timer.TryGetProperty("adjustedTimeLeftInPhase", out var left) && left.ValueKind == JsonValueKind.Number
                ? left.GetDouble()
                : 0;
        }

        return state;
    }

    private static ChampionSelectTeamMetaData? ToMetaData(TeamData? team) => team is null
        ? null
        : new ChampionSelectTeamMetaData { TeamId = team.TeamId, Name = team.Name, Tag = team.Tag };

    private SimpleChampionData? GetChampion(int championId)
    {
        if (championId <= 0)
        {
            return null;
        }
        // An unknown id, or a list not yet loaded, gives a stub with only Id set, so comparisons
        // by Id still work.
        return _champions?.GetValueOrDefault(championId) ?? new SimpleChampionData { Id = championId };
    }

    /// <summary>
    /// A missing or non-numeric property reads as 0, which the callers treat as no champion.
    /// </summary>
    private static long GetLong(JsonElement element, string property) =>
        element.TryGetProperty(property, out var value) && value.ValueKind == JsonValueKind.Number ? value.GetInt64() : 0;

    /// <summary>
    /// A missing or non-string property reads as an empty string.
    /// </summary>
    private static string GetString(JsonElement element, string property) =>
        element.TryGetProperty(property, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() ?? "" : "";

    public void Dispose() => Disable();
}
