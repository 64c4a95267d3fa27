/*
 * Exposes telestrator drawing controls over RPC. Each setter forwards to LeagueDrawingConnector
 * only while it reports a connection, and otherwise completes silently. GetProperties reads the
 * live stroke properties and returns the configured defaults whenever no game is connected or
 * nothing comes back. Anchor targets are enriched in fallback layers: first the IngameState game
 * info, then a freshly requested Farsight snapshot, then bare network ids with a guessed team and
 * slot. Champion names for the snapshot layer come from one static CommunityDragon load that all
 * instances share and that is reset when it yields nothing.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Data;
using MiviDex.Common.Hotkey;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.Web.Dtos;
using MiviDex.Web.Services;
using MiviDex.Rpc.Contracts;
using Farsight;
using Farsight.Web;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Rpc;

internal sealed class DrawingClientRpcImpl : IDrawingClientRpc
{
    private readonly ILogger<DrawingClientRpcImpl> _logger;
    private readonly TelestratorDefaultsGate _defaultsGate;
    private readonly TelestratorConfig _telestratorConfig;
    private readonly IngameController? _ingameController;
    private readonly ITelestratorAnchorTargetProvider? _anchorTargetProvider;
    /// <summary>
    /// Static, so every instance awaits the same in-flight or finished load; ChampionNamesAsync
    /// sets it back to null after an empty result so a later request retries.
    /// </summary>
    private static Task<Dictionary<string, string>>? _championNames;

    public DrawingClientRpcImpl(
        ILogger<DrawingClientRpcImpl> logger,
        TelestratorDefaultsGate defaultsGate,
        TelestratorConfig telestratorConfig,
        IEnumerable<IngameController> ingameControllers,
        IEnumerable<ITelestratorAnchorTargetProvider> anchorTargetProviders)
    {
        _logger = logger;
        _defaultsGate = defaultsGate;
        _telestratorConfig = telestratorConfig;
        // Both dependencies are optional: FirstOrDefault yields null when none is registered, and
        // only the first is used when several are, so later code null-checks them.
        _ingameController = ingameControllers.FirstOrDefault();
        _anchorTargetProvider = anchorTargetProviders.FirstOrDefault();
    }

    public Task SetTool(int tool)
    {
        _logger.LogTrace("Setting telestrator tool to {Tool}", tool);
        // The int is narrowed to a byte before the enum cast; in the default unchecked context,
        // out-of-range values wrap rather than fail.
        return RunWhenConnected(() =>
            LeagueDrawingConnector.SetDrawingToolAsync((NordeTecIPC.LeagueBroadcast.Common.StrokeTool)(byte)tool));
    }

    public Task SetActive(bool isActive)
    {
        _logger.LogTrace("Setting telestrator active to {Active}", isActive);
        return RunWhenConnected(() => LeagueDrawingConnector.SetDrawingActiveAsync(isActive));
    }

    /// <summary>
    /// The method group is invoked only inside RunWhenConnected, so nothing reaches the connector
    /// while it is disconnected.
    /// </summary>
    public Task ClearDrawings() =>
        RunWhenConnected(LeagueDrawingConnector.ClearAllDrawingsAsync);

    public Task Undo() =>
        RunWhenConnected(LeagueDrawingConnector.UndoLastStrokeAsync);

    public Task Redo() =>
        RunWhenConnected(LeagueDrawingConnector.RedoLastStrokeAsync);

    public Task SetColor(string colorHex)
    {
        // ParseColor runs before the connection check and this method is not async, so a malformed
        // hex throws FormatException straight to the caller even when no game is connected.
        var color = ParseColor(colorHex);
        return RunWhenConnected(() => LeagueDrawingConnector.SetDrawingColorAsync(color));
    }

    public Task SetFillColor(string colorHex)
    {
        var color = ParseColor(colorHex);
        return RunWhenConnected(() => LeagueDrawingConnector.SetDrawingFillColorAsync(color));
    }

    public Task SetHasOutline(bool hasOutline) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingHasOutlineAsync(hasOutline));

    public Task SetAnchorMode(bool enabled) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingAnchorModeAsync(enabled));

    public Task SetAnchorTarget(uint networkId) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingAnchorTargetAsync(networkId));

    public Task SetCameraLock(uint networkId) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingCameraLockAsync(networkId));

    public Task SetThickness(int thickness) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingThicknessAsync(thickness));

    public Task SetLayer(int layer) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingLayerAsync((NordeTecIPC.LeagueBroadcast.Common.StrokeLayer)(byte)layer));

    public Task SetStartTip(int tip) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingStartTip((NordeTecIPC.LeagueBroadcast.Common.StrokeTipStyle)(byte)tip));

    public Task SetEndTip(int tip) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingEndTip((NordeTecIPC.LeagueBroadcast.Common.StrokeTipStyle)(byte)tip));

    public Task SetLineStyle(int lineStyle) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingLineStyleAsync((NordeTecIPC.LeagueBroadcast.Common.StrokeLineStyle)(byte)lineStyle));

    public Task SetVanishTime(float seconds) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingVanishTimeAsync(seconds));

    public Task SetTimeMode(int timeMode) =>
        RunWhenConnected(() => LeagueDrawingConnector.SetDrawingTimeModeAsync((NordeTecIPC.LeagueBroadcast.Common.StrokeTimeMode)(byte)timeMode));

    public async Task<DrawingPropertiesDto> GetProperties()
    {
        // Checking first avoids waiting on the defaults gate when no game is attached at all.
        if (!LeagueDrawingConnector.IsConnected) return DrawingPropertiesDto.FromConfiguredDefaults(_telestratorConfig);

        // Wait briefly for the default-stroke push to land so we read the
        // just-pushed values instead of the game's pre-push defaults.
        await _defaultsGate.WaitReleasedAsync(TimeSpan.FromSeconds(2));
        // The connection is checked again because it can drop during the wait of up to two
        // seconds.
        if (!LeagueDrawingConnector.IsConnected) return DrawingPropertiesDto.FromConfiguredDefaults(_telestratorConfig);

        var properties = await LeagueDrawingConnector.GetCurrentStrokePropertiesAsync();
        if (properties == null) return DrawingPropertiesDto.FromConfiguredDefaults(_telestratorConfig);

        return new DrawingPropertiesDto
        {
            Active = properties.Enabled,
            Color = (string)(properties.Color ?? new NordeTecIPC.LeagueBroadcast.Common.ColorRGBA()),
            Layer = properties.Layer.ToString(),
            Width = properties.Width,
            StartTip = properties.StartStyle.ToString(),
            EndTip = properties.EndStyle.ToString(),
            VanishTime = properties.VanishTime,
            TimeMode = properties.TimeMode.ToString(),
            AnchorMode = properties.AnchorMode,
            SelectedAnchorNetworkId = properties.SelectedAnchorNetworkId,
            AnchorTargets = await BuildAnchorTargetsSafe(properties),
            CameraLockNetworkId = properties.CameraLockNetworkId
        };
    }

    /// <summary>
    /// Enrichment should never fail the whole properties response: if the game
    /// snapshot is temporarily unavailable, fall back to bare network ids.
    /// </summary>
    private async Task<IList<DrawingAnchorTargetDto>> BuildAnchorTargetsSafe(NordeTecIPC.LeagueBroadcast.Snapshot.StrokeProperties properties)
    {
        try
        {
            return await BuildAnchorTargets(properties);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Could not enrich telestrator anchor targets; falling back to bare network ids");
            // The fallback guesses from list position: indexes 0–4 are team 1 and the rest team 2,
            // with slot index % 5, so index 7 gives team 2, slot 2.
            return [.. (properties.AnchorTargets ?? []).Select((networkId, index) => new DrawingAnchorTargetDto
            {
                NetworkId = networkId,
                Team = index < 5 ? (byte)1 : (byte)2,
                Slot = index % 5
            })];
        }
    }

    /// <summary>
    /// Enriches the anchor target network ids with champion and identity data
    /// from the rich game snapshot, falling back to a freshly requested game
    /// snapshot when no rich snapshot is available.
    /// </summary>
    private async Task<IList<DrawingAnchorTargetDto>> BuildAnchorTargets(NordeTecIPC.LeagueBroadcast.Snapshot.StrokeProperties properties)
    {
        // A null target list is treated as empty, which lets the branches below substitute ids of
        // their own.
        var networkIds = properties.AnchorTargets ?? [];

        // Prefer the rich GameInfo already captured via RequestGameInfo (heroes carry champion + identity data).
        if (_ingameController is not null
            && _ingameController.TryGetState(out var ingameState)
            && ingameState is IngameState { CurrentGameInfo.Value.Heroes: { Count: > 0 } snapshotHeroes } gameState)
        {
            // ToDictionary throws on a duplicate NetworkId; that exception ends up in
            // BuildAnchorTargetsSafe, which returns bare ids.
            var heroesByNetworkId = snapshotHeroes.ToDictionary(hero => hero.Info.NetworkId);

            var ids = networkIds;
            // When the game reports no targets, the provider is asked for slots 0–9. The shared
            // providedId is overwritten through ref, and it is added only when the call returns
            // true.
            if (ids.Count == 0 && _anchorTargetProvider is not null)
            {
                var providedIds = new List<uint>();
                uint providedId = 0;
                for (var slot = 0; slot < 10; slot++)
                {
                    if (_anchorTargetProvider.TryGetAnchorTargetNetworkId(slot, ref providedId))
                        providedIds.Add(providedId);
                }
                ids = providedIds;
            }

            // Slots are positions within a team after sorting by HeroIndex. For example, a team
            // with HeroIndex 3, 0 and 7 maps to slots 1, 0 and 2.
            var slotsByTeam = snapshotHeroes
                .GroupBy(hero => hero.Info.Team)
                .ToDictionary(
                    team => team.Key,
                    team => team
                        .OrderBy(hero => hero.HeroIndex)
                        .Select((hero, slot) => new { hero.Info.NetworkId, Slot = slot })
                        .ToDictionary(entry => entry.NetworkId, entry => entry.Slot));

            var targets = new List<DrawingAnchorTargetDto>();
            foreach (var networkId in ids)
            {
                // In this path, ids with no matching hero are dropped; the snapshot path keeps
                // them with guessed values.
                if (!heroesByNetworkId.TryGetValue(networkId, out var hero))
                    continue;

                var championData = ChampionDataCache.GetChampionData(gameState.MajorMinorGameVersion, hero.Common.Identifier);
                targets.Add(new DrawingAnchorTargetDto
                {
                    NetworkId = networkId,
                    Team = hero.Info.Team,
                    Slot = slotsByTeam.GetValueOrDefault(hero.Info.Team)?.GetValueOrDefault(networkId) ?? 0,
                    DisplayName = gameState.ResolvePlayerDisplayName(hero.Info.Name, (short)hero.Info.Team),
                    ChampionName = championData?.Name ?? hero.Common.Identifier ?? string.Empty,
                    ChampionImageUrl = championData?.SquareImg ?? string.Empty,
                    ChampionAlias = championData?.Alias ?? hero.Common.Identifier ?? string.Empty,
                    IsAlive = hero.Common.IsAlive
                });
            }

            return targets;
        }

        // Fall back to the local in-game snapshot when no rich GameInfo is available.
        return await BuildAnchorTargetsFromSnapshot(networkIds);
    }

    private async Task<IList<DrawingAnchorTargetDto>> BuildAnchorTargetsFromSnapshot(IList<uint> networkIds)
    {
        IList<NordeTecIPC.LeagueBroadcast.Snapshot.AIHeroClient>? snapshotHeroes = null;
        var heroesByNetworkId = new Dictionary<uint, NordeTecIPC.LeagueBroadcast.Snapshot.AIHeroClient>();
        var slotsByTeam = new Dictionary<byte, Dictionary<uint, int>>();
        // Names are loaded outside the try block; ChampionNamesAsync handles its own failures and
        // returns an empty map on error.
        var championNames = await ChampionNamesAsync();
        try
        {
            // The game info is requested only while Farsight reports a connection, and it is used
            // only if it contains at least one hero.
            if (Farsight.LeagueConnector.IsConnected()
                && await Farsight.LeagueConnector.RequestGameInfo() is { Heroes.Count: > 0 } snapshot)
            {
                snapshotHeroes = snapshot.Heroes;
                // Grouping before ToDictionary keeps the first hero per NetworkId, so duplicate
                // ids do not throw here.
                heroesByNetworkId = snapshotHeroes
                    .GroupBy(hero => hero.Info.NetworkId)
                    .ToDictionary(group => group.Key, group => group.First());
                slotsByTeam = snapshotHeroes
                    .GroupBy(hero => hero.Info.Team)
                    .ToDictionary(
                        team => team.Key,
                        team => team
                            .OrderBy(hero => hero.HeroIndex)
                            .Select((hero, slot) => new { hero.Info.NetworkId, Slot = slot })
                            .ToDictionary(entry => entry.NetworkId, entry => entry.Slot));

                // With no ids supplied, every snapshot hero is listed, ordered by team and then
                // HeroIndex.
                if (networkIds.Count == 0)
                {
                    networkIds =
                    [
                        ..snapshotHeroes
                            .OrderBy(hero => hero.Info.Team)
                            .ThenBy(hero => hero.HeroIndex)
                            .Select(hero => hero.Info.NetworkId)
                    ];
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is only logged. The maps keep whatever was assigned before the throw,
            // which may be nothing, and the remaining ids then get guessed values.
            _logger.LogDebug(ex, "Could not read a game snapshot for anchor target enrichment");
        }

        // The index here is the position in networkIds, and both the team/slot guess and the slot
        // fallback are based on it.
        return [.. networkIds.Select((networkId, index) =>
        {
            if (!heroesByNetworkId.TryGetValue(networkId, out var hero))
            {
                // No hero data (e.g. not ingame yet or snapshot failed):
                // still surface the id with a sane team/slot guess so the
                // caller can render a fallback rather than dropping ids.
                return new DrawingAnchorTargetDto
                {
                    NetworkId = networkId,
                    Team = index < 5 ? (byte)1 : (byte)2,
                    Slot = index % 5
                };
            }

            var identifier = hero.Common.Identifier ?? string.Empty;
            return new DrawingAnchorTargetDto
            {
                NetworkId = networkId,
                Team = hero.Info.Team,
                Slot = slotsByTeam.GetValueOrDefault(hero.Info.Team)?.GetValueOrDefault(networkId) ?? index % 5,
                DisplayName = hero.Info.Name ?? string.Empty,
                ChampionName = championNames.GetValueOrDefault(identifier, identifier),
                ChampionAlias = identifier,
                ChampionImageUrl = DrawingAnchorTargetDto.RemoteChampionIconUrl(identifier),
                IsAlive = hero.Common.IsAlive
            };
        })];
    }

    private async Task<Dictionary<string, string>> ChampionNamesAsync()
    {
        // ??= starts the load only when no task is cached, so later callers await the same task
        // instead of starting new loads.
        var pending = _championNames ??= LoadChampionNamesAsync();
        Dictionary<string, string> names;
        try
        {
            names = await pending;
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Could not load champion names from CommunityDragon; falling back to aliases");
            names = new();
        }

        // Retry on a later request if the first load came up empty.
        if (names.Count == 0 && _championNames == pending)
            _championNames = null;

        return names;
    }

    private static async Task<Dictionary<string, string>> LoadChampionNamesAsync()
    {
        var champions = await CommunityDragon.GetChampions();
        // Entries need an Id above 0 and a non-empty alias. Aliases that differ only in case are
        // merged, and the first name wins.
        return champions is null
            ? new()
            : champions
                .Where(champion => champion.Id > 0 && champion.Alias.Length > 0)
                .GroupBy(champion => champion.Alias, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(group => group.Key, group => group.First().Name, StringComparer.OrdinalIgnoreCase);
    }

    public Task SendEvent(MiviDex.Rpc.Contracts.DrawingEventDto evt) => Task.CompletedTask;

    public Task<DrawingStateDto> GetState(string roomName) => Task.FromResult(new DrawingStateDto());

    /// <summary>
    /// A command issued while disconnected is dropped, and a completed task is returned, so callers
    /// cannot tell it did not run.
    /// </summary>
    private static Task RunWhenConnected(Func<Task> command) =>
        LeagueDrawingConnector.IsConnected ? command() : Task.CompletedTask;

    private static System.Drawing.Color ParseColor(string colorHex)
    {
        // Only one leading '#' is removed.
        var hex = colorHex.StartsWith('#') ? colorHex[1..] : colorHex;

        // Six-digit input is made fully opaque: "#1E90FF" becomes "1E90FFFF".
        if (hex.Length == 6)
            hex += "FF";

        // Every other length is rejected, for example "#FFF". Non-hex digits make Convert.ToByte
        // throw FormatException as well.
        if (hex.Length != 8)
            throw new FormatException("Invalid color format. Expected #RRGGBBAA with 8 hex characters.");

        byte r = Convert.ToByte(hex.Substring(0, 2), 16);
        byte g = Convert.ToByte(hex.Substring(2, 2), 16);
        byte b = Convert.ToByte(hex.Substring(4, 2), 16);
        byte a = Convert.ToByte(hex.Substring(6, 2), 16);

        // FromArgb takes alpha first, so the trailing pair of the RRGGBBAA text becomes the alpha.
        return System.Drawing.Color.FromArgb(a, r, g, b);
    }
}
