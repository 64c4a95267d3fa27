/*
 * Immutable positional records describing scene-editor launch choices, replays, replay imports and
 * game session state, each compared by value.
 */
using System.Collections.Generic;

namespace MiviDex.Web.Services;

public sealed record SceneEditorLaunchOptionDto(
    string InstallId,
    string DisplayName,
    string? DetectedVersion,
    bool RequiresVanguardStop,
    bool IsRunning,
    IReadOnlyList<ReplayDto> Replays);

public sealed record ReplayDto(
    string Id,
    string FileName,
    string? GameVersion,
    string? Patch);

/// <summary>
/// Replay is nullable, so a result can carry a message without any replay.
/// </summary>
public sealed record ReplayImportResult(
    bool Success,
    string Message,
    ReplayDto? Replay);

public sealed record GameSessionStatusDto(
    bool IsGameWindowAvailable,
    bool IsFarsightConnected,
    bool IsOwnedProcessRunning,
    int? OwnedProcessId);

/// <summary>
/// Pairs an action's outcome with a GameSessionStatusDto snapshot.
/// </summary>
public sealed record GameSessionActionResult(
    bool Success,
    string Message,
    GameSessionStatusDto Status);
