namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// The playback of the replay the game shows: its clock (seconds), its length, whether it is
/// paused or seeking, and its speed. Setting a value asks the game to change it.
/// </summary>
public interface IReplayPlaybackEndpoint
{
    float Time { get; set; }

    float Length { get; }

    bool Paused { get; set; }

    bool Seeking { get; }

    float Speed { get; set; }
}
