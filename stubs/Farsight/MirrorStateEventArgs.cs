// Stand-in for the maker's Farsight library (not served): one tick of the game clock as the game's
// mirror-sync service reports it (game time, playback speed, game state, host time in ms).
namespace Farsight;

public sealed class MirrorStateEventArgs : EventArgs
{
    public float GameTime { get; init; }
    public float PlaybackSpeed { get; init; }
    public byte GameState { get; init; }
    public ulong UtcTimestamp { get; init; }
}
