/*
 * Turns gizmo hotkey actions from a static event bus into connector commands while prop staging is
 * running or a scene is in edit mode. Starting subscribes to the bus and claims editor hotkey
 * ownership, and stopping reverses both. Mode and coordinate-space changes are sent first and
 * stored under a lock only when the connector reports them applied, so GetGizmoState returns the
 * last accepted values. A separate toggle action begins or ends prop staging for the selected
 * cinematic, or for the first one listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiviDex.Common.Config;
using MiviDex.Common.Hotkey;
using MiviDex.Common.Utils;
using MiviDex.GameLib.Cinematics.Data;
using MiviDex.Web.Rpc;
using Farsight;
using Farsight.BBObject;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NordeTecIPC.LeagueBroadcast.Commands;
using NordeTecIPC.LeagueBroadcast.Cinematics;

namespace MiviDex.Web.Services;

public sealed class GizmoHotkeyHandler : IHostedService
{
    private readonly GizmoHotkeyConfig _config;
    private readonly CinematicHotkeyConfig _cinematicHotkeys;
    /// <summary>
    /// Both dependencies are optional: each takes the first registered instance or stays null when
    /// none is registered, and actions that need them then do nothing.
    /// </summary>
    private readonly CinematicDbContext? _cinematicDb;
    private readonly CinematicsRpcImpl? _cinematicsRpc;
    private readonly SceneManager _sceneManager;
    private readonly ILogger<GizmoHotkeyHandler> _logger;
    private readonly object _gizmoStateLock = new();
    /// <summary>
    /// A local record of the last applied mode and space, starting at Move and Local. It is never
    /// read back from the connector and changes only when a set call reports success.
    /// </summary>
    private GizmoModeChange _gizmoMode = GizmoModeChange.Move;
    private GizmoSpaceChange _gizmoSpace = GizmoSpaceChange.Local;

    public GizmoHotkeyHandler(
        GizmoHotkeyConfig config,
        CinematicHotkeyConfig cinematicHotkeys,
        IEnumerable<CinematicDbContext> cinematicDbs,
        IEnumerable<CinematicsRpcImpl> cinematicsRpcs,
        SceneManager sceneManager,
        ILogger<GizmoHotkeyHandler> logger)
    {
        _config = config;
        _cinematicHotkeys = cinematicHotkeys;
        _cinematicDb = cinematicDbs.FirstOrDefault();
        _cinematicsRpc = cinematicsRpcs.FirstOrDefault();
        _sceneManager = sceneManager;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _config.RebuildHotkeyLookups();
        HotkeyEventBus.GizmoHotkeyActionEvent += OnAction;
        return LeagueConnector.SetEditorHotkeyOwnership(true);
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        HotkeyEventBus.GizmoHotkeyActionEvent -= OnAction;
        return LeagueConnector.SetEditorHotkeyOwnership(false);
    }

    /// <summary>
    /// The handler is async void because it handles an event, and the caller cannot observe its
    /// exceptions. The try/catch around the whole body keeps failures from escaping as unhandled
    /// exceptions.
    /// </summary>
    private async void OnAction(GizmoHotkeyAction action)
    {
        try
        {
            // Handled before the staging/edit check because this is the action that starts staging
            // in the first place.
            if (action == GizmoHotkeyAction.ToggleStaging)
            {
                await ToggleStagingAsync();
                return;
            }

            var cinematicsRpc = _cinematicsRpc;
            var hasEditScene = _sceneManager.Scenes.Any(scene => scene.IsEditMode);
            // Every other action needs active prop staging or a scene in edit mode. With neither,
            // the hotkey is ignored without a log entry.
            if (cinematicsRpc?.IsPropStagingActive != true && !hasEditScene)
            {
                return;
            }

            switch (action)
            {
                case GizmoHotkeyAction.Move:
                    await SetGizmoModeAsync(GizmoModeChange.Move);
                    break;
                case GizmoHotkeyAction.Rotate:
                    await SetGizmoModeAsync(GizmoModeChange.Rotate);
                    break;
                case GizmoHotkeyAction.Scale:
                    await SetGizmoModeAsync(GizmoModeChange.Scale);
                    break;
                case GizmoHotkeyAction.ToggleCoordinateSpace:
                {
                    // The next space comes from the stored value: Local becomes World, and
                    // anything else becomes Local. If the connector rejects the change, the stored
                    // value stays the same, so the next press tries the same switch again.
                    var state = GetGizmoState();
                    var nextSpace = state.CoordinateSpace == GizmoSpaceChange.Local
                        ? GizmoSpaceChange.World
                        : GizmoSpaceChange.Local;
                    await SetGizmoCoordinateSpaceAsync(nextSpace);
                    break;
                }
                case GizmoHotkeyAction.CaptureStagedPose:
                    // Checked again because the guard above also passes with only an edit-mode
                    // scene, while capturing a pose needs staging itself.
                    if (cinematicsRpc?.IsPropStagingActive == true)
                    {
                        await cinematicsRpc.CaptureStagedPose();
                    }
                    break;
                default:
                    _logger.LogWarning("Unknown gizmo hotkey action {Action}", action);
                    break;
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to handle gizmo hotkey action {Action}", action);
        }
    }

    internal GizmoStateSnapshot GetGizmoState()
    {
        lock (_gizmoStateLock)
        {
            return new GizmoStateSnapshot(_gizmoMode, _gizmoSpace);
        }
    }

    /// <summary>
    /// Returns the connector's result and updates the stored mode only on true, so a rejected
    /// change leaves GetGizmoState unchanged. The lock covers only the write, not the awaited call.
    /// </summary>
    internal async Task<bool> SetGizmoModeAsync(GizmoModeChange mode)
    {
        var applied = await LeagueConnector.SetGizmoMode(mode);
        if (applied)
        {
            lock (_gizmoStateLock)
            {
                _gizmoMode = mode;
            }
        }

        return applied;
    }

    internal async Task<bool> SetGizmoCoordinateSpaceAsync(GizmoSpaceChange space)
    {
        var applied = await LeagueConnector.SetGizmoCoordinateSpace(space);
        if (applied)
        {
            lock (_gizmoStateLock)
            {
                _gizmoSpace = space;
            }
        }

        return applied;
    }

    /// <summary>
    /// Does nothing when either dependency is missing. Otherwise it ends staging if staging is
    /// active. If not, it starts staging for the selected cinematic, falling back to the first
    /// listed one when nothing is selected or the selected id is not found.
    /// </summary>
    private async Task ToggleStagingAsync()
    {
        var cinematicDb = _cinematicDb;
        var cinematicsRpc = _cinematicsRpc;
        if (cinematicDb == null || cinematicsRpc == null)
        {
            return;
        }

        if (cinematicsRpc.IsPropStagingActive)
        {
            await cinematicsRpc.EndPropStaging();
            return;
        }

        var selectedId = _cinematicHotkeys.SelectedCinematicId;
        var cinematic = !string.IsNullOrWhiteSpace(selectedId)
            ? cinematicDb.Get(selectedId)
            : null;
        cinematic ??= cinematicDb.List().FirstOrDefault();
        // A cinematic without a usable id is treated the same as no cinematic, because staging is
        // started by id.
        if (cinematic == null || string.IsNullOrWhiteSpace(cinematic.Id))
        {
            _logger.LogInformation("Gizmo staging hotkey ignored because no cinematic exists.");
            return;
        }

        await cinematicsRpc.BeginPropStaging(cinematic.Id, 0f);
    }
}
