namespace MiviDex.Common.Config;

/// <summary>
/// The cinematic actions a hotkey can trigger: playback (arm, play, stop, arm a random sequence)
/// and authoring (capture a keyframe, step back or forward).
/// </summary>
public enum CinematicHotkeyAction
{
    ArmSelected,
    PlayArmed,
    StopCurrent,
    ArmRandomSequence,
    CaptureKeyframe,
    StepBack,
    StepForward,
}
