/*
 * Connects three global hotkey events to cinematic playback and authoring commands sent through
 * the RPC object. StartAsync subscribes the handlers and StopAsync removes them, so hotkeys are
 * acted on only between those calls. Action hotkeys arm, play or stop a cinematic, pick a random
 * camera sequence, or pass authoring events on. Sequence hotkeys arm the first cinematic that uses
 * a named camera sequence, and group hotkeys play a random cinematic from a configured group.
 * Random picks skip recently chosen items, using bounded history queues, and handler failures are
 * logged instead of thrown.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Hotkey;
using MiviDex.GameLib.Cinematics.Data;
using MiviDex.Web.Rpc;
using NordeTecIPC.LeagueBroadcast.Cinematics;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// Subscribes to global cinematic hotkey events and performs the authoring/playback action.
/// </summary>
public sealed class CinematicHotkeyHandler : IHostedService
{
    /// <summary>
    /// Hard cap on any recent-history queue: the configured history size is clamped to 0..10 before
    /// trimming.
    /// </summary>
    private const int RandomRecentHistorySizeMax = 10;

    private readonly CinematicHotkeyConfig        _config;
    private readonly CinematicDbContext           _cinematicDb;
    private readonly CinematicsRpcImpl            _cinematicsRpc;
    private readonly ILogger<CinematicHotkeyHandler> _logger;
    /// <summary>
    /// Filled both by named-sequence hotkeys and by random-sequence picks, so a sequence armed by
    /// hand is also skipped by the next random pick.
    /// </summary>
    private readonly Queue<string> _recentRandomSequences = new();
    /// <summary>
    /// One history of cinematic ids per group, keyed by the configured GroupId text; it is read and
    /// written only inside _randomLock.
    /// </summary>
    private readonly Dictionary<string, Queue<string>> _recentRandomCinematicsByGroup = new();
    private readonly object _randomLock = new();

    public CinematicHotkeyHandler(
        CinematicHotkeyConfig  config,
        CinematicDbContext     cinematicDb,
        CinematicsRpcImpl      cinematicsRpc,
        ILogger<CinematicHotkeyHandler> logger)
    {
        _config = config;
        _cinematicDb = cinematicDb;
        _cinematicsRpc = cinematicsRpc;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        HotkeyEventBus.CinematicHotkeyActionEvent  += OnAction;
        HotkeyEventBus.CinematicSequenceHotkeyEvent += OnSequence;
        HotkeyEventBus.CinematicRandomGroupHotkeyEvent += OnRandomGroup;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        HotkeyEventBus.CinematicHotkeyActionEvent  -= OnAction;
        HotkeyEventBus.CinematicSequenceHotkeyEvent -= OnSequence;
        HotkeyEventBus.CinematicRandomGroupHotkeyEvent -= OnRandomGroup;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Handlers are async void so they match the bus events, and the raiser cannot observe their
    /// exceptions, so each handler catches and logs its own failures.
    /// </summary>
    private async void OnAction(CinematicHotkeyAction action)
    {
        try
        {
            switch (action)
            {
                // ---- Playback ----
                case CinematicHotkeyAction.ArmSelected:
                    await ArmSelectedAsync();
                    break;
                case CinematicHotkeyAction.PlayArmed:
                    await _cinematicsRpc.Go();
                    break;
                case CinematicHotkeyAction.StopCurrent:
                    await _cinematicsRpc.Stop();
                    break;
                case CinematicHotkeyAction.ArmRandomSequence:
                    await ArmRandomSequenceAsync();
                    break;

                // ---- Authoring ----
                // Silently dropped when no authoring client is connected.
                case CinematicHotkeyAction.CaptureKeyframe:
                    ForwardToAuthoringClient(new CinematicAuthoringEventDto { Kind = "capture" });
                    break;
                case CinematicHotkeyAction.StepBack:
                    ForwardToAuthoringClient(new CinematicAuthoringEventDto { Kind = "step", Delta = -1 });
                    break;
                case CinematicHotkeyAction.StepForward:
                    ForwardToAuthoringClient(new CinematicAuthoringEventDto { Kind = "step", Delta = +1 });
                    break;

                default:
                    _logger.LogWarning("Unknown cinematic hotkey action {Action}", action);
                    break;
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to handle cinematic hotkey action {Action}", action);
        }
    }

    private async void OnSequence(string sequenceName)
    {
        try
        {
            await ArmSequenceAsync(sequenceName);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to handle cinematic sequence hotkey {SequenceName}", sequenceName);
        }
    }

    private async void OnRandomGroup(string groupId)
    {
        try
        {
            await PlayRandomGroupAsync(groupId);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to play a random cinematic from group {GroupId}", groupId);
        }
    }

    /// <summary>Publishes an authoring event, when an authoring client is connected.</summary>
    private void ForwardToAuthoringClient(CinematicAuthoringEventDto e)
    {
        if (!_cinematicsRpc.HasAuthoringSubscribers)
            return;

        _cinematicsRpc.PublishAuthoring(e);
    }

    public async Task<string?> PlayRandomGroupAsync(string groupId)
    {
        // Group ids match case-insensitively, and an unknown id returns null without playing
        // anything.
        var group = _config.RandomGroups.FirstOrDefault(candidate =>
            string.Equals(candidate.GroupId, groupId, StringComparison.OrdinalIgnoreCase));
        if (group is null)
        {
            _logger.LogInformation("Random cinematic ignored because group {GroupId} does not exist.", groupId);
            return null;
        }

        // Group ids with no matching database entry are dropped, and candidates keep the database
        // list order.
        var candidates = _cinematicDb.List()
            .Where(cinematic => !string.IsNullOrWhiteSpace(cinematic.Id)
                && group.CinematicIds.Contains(cinematic.Id!, StringComparer.OrdinalIgnoreCase))
            .ToList();
        if (candidates.Count == 0)
        {
            _logger.LogInformation("Random cinematic group {GroupName} has no available cinematics.", group.Name);
            return null;
        }

        Cinematic selected;
        lock (_randomLock)
        {
            // The queue is created on the group's first use and stored, so history carries over
            // between calls; the lock makes reading history, picking and recording one atomic
            // step.
            var recent = _recentRandomCinematicsByGroup.GetValueOrDefault(group.GroupId) ?? new Queue<string>();
            _recentRandomCinematicsByGroup[group.GroupId] = recent;
            var pool = BuildRandomPool(candidates, recent);
            // Example: candidates A, B, C with recent [A, B] give pool [C]. C is picked and
            // history becomes [A, B, C], which a history size of 2 trims to [B, C], so the next
            // pool is [A].
            selected = pool[Random.Shared.Next(pool.Count)];
            RememberRecent(recent, selected.Id!, _config.RandomRecentHistorySize);
        }

        // Playback runs outside the lock. The pick is stored as the selected cinematic only if
        // Play does not throw, so a later ArmSelected arms it.
        await _cinematicsRpc.Play(selected.Id!);
        _config.SetSelectedCinematic(selected.Id!);
        _logger.LogInformation("Random cinematic group {GroupName} played {CinematicName}", group.Name, selected.Name);
        return selected.Id;
    }

    /// <summary>
    /// Returns the candidates not in recent, or all candidates when every one is recent. The result
    /// is empty only for empty input, and callers check that first because indexing an empty pool
    /// would throw.
    /// </summary>
    internal static List<Cinematic> BuildRandomPool(IEnumerable<Cinematic> candidates, IEnumerable<string> recent)
    {
        var pool = candidates.ToList();
        var recentIds = recent.ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Entries with a null id never count as non-recent, but they can still appear in the
        // fallback full pool.
        var nonRecent = pool.Where(cinematic => cinematic.Id is not null && !recentIds.Contains(cinematic.Id)).ToList();
        return nonRecent.Count > 0 ? nonRecent : pool;
    }

    private async Task ArmSelectedAsync()
    {
        // A blank or unresolved selected id falls back to the first cinematic in the database
        // list.
        var selected = !string.IsNullOrWhiteSpace(_config.SelectedCinematicId)
            ? _cinematicDb.Get(_config.SelectedCinematicId)
            : null;

        selected ??= _cinematicDb.List().FirstOrDefault();
        if (selected is null || string.IsNullOrWhiteSpace(selected.Id))
        {
            _logger.LogInformation("Cinematic arm hotkey ignored because no cinematic exists.");
            return;
        }

        await _cinematicsRpc.Arm(selected.Id);
    }

    private async Task ArmSequenceAsync(string sequenceName)
    {
        // When several cinematics share a sequence name, only the first in list order can be armed
        // this way.
        var selected = _cinematicDb.List()
            .FirstOrDefault(c => string.Equals(c.CameraSequenceName, sequenceName, StringComparison.OrdinalIgnoreCase));

        if (selected is null || string.IsNullOrWhiteSpace(selected.Id))
        {
            _logger.LogInformation("Cinematic sequence hotkey ignored because no cinematic uses {SequenceName}", sequenceName);
            return;
        }

        await _cinematicsRpc.Arm(selected.Id);
        // The sequence is recorded only after Arm completes, so a failed arm leaves the history
        // unchanged.
        RememberRandomSequence(sequenceName);
    }

    private async Task ArmRandomSequenceAsync()
    {
        var candidates = _cinematicDb.List()
            .Where(c => !string.IsNullOrWhiteSpace(c.Id) && !string.IsNullOrWhiteSpace(c.CameraSequenceName))
            .ToList();
        if (candidates.Count == 0)
        {
            _logger.LogInformation("Random cinematic sequence hotkey ignored because no cinematic has a camera sequence.");
            return;
        }

        // This uses the same skip-recent rule as BuildRandomPool but keys it on sequence name, so
        // cinematics sharing a recent name are skipped together.
        var recent = _recentRandomSequences.ToHashSet(StringComparer.OrdinalIgnoreCase);
        var nonRecent = candidates
            .Where(c => c.CameraSequenceName is not null && !recent.Contains(c.CameraSequenceName))
            .ToList();
        var pool = nonRecent.Count > 0 ? nonRecent : candidates;
        var selected = pool[Random.Shared.Next(pool.Count)];

        await _cinematicsRpc.Arm(selected.Id!);
        RememberRandomSequence(selected.CameraSequenceName!);
    }

    private void RememberRandomSequence(string sequenceName)
    {
        // Blank names are never recorded, so they cannot push real entries out of the history.
        if (string.IsNullOrWhiteSpace(sequenceName))
            return;

        _recentRandomSequences.Enqueue(sequenceName);
        // A size of 0 or less empties the queue at once, which turns avoidance off, and sizes
        // above 10 are capped. Example: with size 3, adding d to [a, b, c] leaves [b, c, d].
        var historySize = Math.Clamp(_config.RandomRecentHistorySize, 0, RandomRecentHistorySizeMax);
        while (_recentRandomSequences.Count > historySize)
            _recentRandomSequences.Dequeue();
    }

    private static void RememberRecent(Queue<string> recent, string cinematicId, int historySize)
    {
        // This trims like RememberRandomSequence but on the queue it is given; its only caller
        // holds _randomLock.
        recent.Enqueue(cinematicId);
        var clampedHistorySize = Math.Clamp(historySize, 0, RandomRecentHistorySizeMax);
        while (recent.Count > clampedHistorySize)
            recent.Dequeue();
    }
}
