using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Mirrored playback state payload shared between the members of a room.
/// </summary>
[RpcTable]
public partial class GameMirrorStateDto
{
    /// <summary>Identifies the synchronized room the state belongs to.</summary>
    public string RoomName { get; set; } = "";

    /// <summary>
    /// Playback time at the moment this snapshot was stamped.
    /// </summary>
    public float GameTime { get; set; }

    /// <summary>
    /// Same client-claimed member identity as on camera frames.
    /// </summary>
    public string SenderMemberId { get; set; } = "";

    /// <summary>
    /// Defaults to 1 so a snapshot that never sets it plays at normal speed rather than frozen at
    /// zero.
    /// </summary>
    public float PlaybackSpeed { get; set; } = 1f;

    /// <summary>Mirrored game state as a byte.</summary>
    public byte GameState { get; set; }

    /// <summary>Unix-ms timestamp of the snapshot.</summary>
    public ulong UtcTimestamp { get; set; }
}
