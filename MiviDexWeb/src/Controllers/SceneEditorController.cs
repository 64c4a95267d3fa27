using MiviDex.Web.Services;

namespace MiviDex.Web.Controllers;

/// <summary>Fields shared by scene-editor session responses.</summary>
/// <param name="Mode">Scene editor mode.</param>
/// <param name="Game">Game connection status.</param>
public sealed record SceneEditorSessionDto(string Mode, GameSessionStatusDto Game);

/// <summary>Scene-editor playback status.</summary>
/// <param name="GameTime">Current game time.</param>
/// <param name="Duration">Current editor duration.</param>
/// <param name="Paused">Whether playback is paused.</param>
/// <param name="Seeking">Whether playback is seeking.</param>
public sealed record SceneEditorPlaybackDto(
    float GameTime,
    float Duration,
    bool Paused,
    bool Seeking);
