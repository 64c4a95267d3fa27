using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Camera sync wire shape. <see cref="Sequence"/> gives per-sender ordering
/// and <see cref="IsTeleport"/> is the snap/smooth discriminator.
/// Teleport frames are never coalesced.
/// </summary>
[RpcTable]
public partial class CameraSyncStateDto : IRpcCoalescable
{
    /// <summary>
    /// Only smooth frames may be merged with newer ones; dropping a teleport frame would lose the
    /// snap the sender asked for.
    /// </summary>
    bool IRpcCoalescable.CanCoalesce => !IsTeleport;

    /// <summary>Identifies the synchronized room the camera state belongs to.</summary>
    public string RoomName { get; set; } = "";

    /// <summary>
    /// Client-claimed identity.
    /// </summary>
    public string SenderMemberId { get; set; } = "";

    /// <summary>
    /// Sent with every frame so a receiver can tell which field layout the frame was written with.
    /// </summary>
    public ushort SchemaVersion { get; set; }

    /// <summary>
    /// Position, rotation angles and velocity travel as flat floats rather than nested vectors.
    /// </summary>
    public float PosX { get; set; }
    public float PosY { get; set; }
    public float PosZ { get; set; }
    public float RotYaw { get; set; }
    public float RotPitch { get; set; }
    public float RotRoll { get; set; }
    public float VelX { get; set; }
    public float VelY { get; set; }
    public float VelZ { get; set; }

    /// <summary>
    /// True for snap/teleport frames (sender wants the remote to apply
    /// without smoothing). False for ordinary positional updates.
    /// </summary>
    public bool IsTeleport { get; set; }

    /// <summary>Unix-ms timestamp of the frame.</summary>
    public ulong UtcTimestamp { get; set; }

    /// <summary>
    /// Per-sender sequence number set by the client.
    /// </summary>
    public uint Sequence { get; set; }
}
