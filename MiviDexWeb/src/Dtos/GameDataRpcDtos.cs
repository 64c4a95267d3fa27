using MiviDex.Rpc;

namespace MiviDex.Web.Dtos;

/// <summary>
/// Envelope + RPC arg shapes carried over the game-data RPC socket
/// (<see cref="MiviDex.Rpc.Contracts.IGameDataService"/>).
/// Producers call <c>publish</c> with one of these; consumers receive
/// them on subscriptions.
/// </summary>
[RpcTable]
public partial class GameDataMessageDto : IRpcSerializable<GameDataMessageDto>
{
    /// <summary>
    /// Identifies which client / server pair owns this message.
    /// Serves as the retention key: server keeps at most one snapshot
    /// per RoomName (the latest publish overwrites the prior).
    /// </summary>
    public string RoomName { get; set; } = "";

    /// <summary>
    /// Identifies which scraper produced this message.
    /// For example, a DPM.lol message might have <c>Feed = "dpmlol"</c>.
    /// </summary>
    public string Feed { get; set; } = "";

    /// <summary>
    /// The specific type/template of message for this feed. This lets the frontend 
    /// quickly look up the correct renderer or parser without guessing based on payload shape.
    /// For example, <c>MessageType = "livegame"</c> or <c>"postgame"</c>.
    /// </summary>
    public string MessageType { get; set; } = "";

    /// <summary>
    /// The opaque, feed-specific payload. We pass this as a string so the C# backend 
    /// doesn't need to know the exact shape of the scraped data. It just forwards the JSON to the frontend.
    /// </summary>
    public string PayloadJson { get; set; } = "";

    /// <summary>
    /// Initial-state snapshot vs. incremental update.
    /// Tells the client whether this is a full state dump or an incremental delta.
    /// </summary>
    public bool IsSnapshot { get; set; }

    /// <summary>
    /// Monotonic per-scraper revision number. Lets the frontend drop out-of-order messages.
    /// </summary>
    public ulong Revision { get; set; }

    /// <summary>
    /// UTC timestamp (in milliseconds) of when this message was created.
    /// </summary>
    public ulong UtcTimestamp { get; set; }
}

/// <summary>
/// Args for <c>IGameDataService.publish</c>. Single-field wrapper so
/// each rpc-socket method takes one typed args object.
/// </summary>
[RpcTable]
public partial class GameDataPublishArgs : IRpcSerializable<GameDataPublishArgs>
{
    /// <summary>
    /// Nullable, so a publish call can arrive with no message at all, and the handler has to allow
    /// for that.
    /// </summary>
    public GameDataMessageDto? Msg { get; set; }
}

/// <summary>
/// Args for <c>IGameDataService.clear</c>. Carries only the roomName
/// to keep the wire trivial.
/// </summary>
[RpcTable]
public partial class GameDataClearArgs : IRpcSerializable<GameDataClearArgs>
{
    /// <summary>
    /// Uses the same key as GameDataMessageDto.RoomName, the key under which the single retained
    /// snapshot for a room is kept.
    /// </summary>
    public string RoomName { get; set; } = "";
}

/// <summary>
/// Args for <c>IGameDataService.kickMember</c>:
/// roomName identifies the player whose per-member snapshot
/// should be evicted; memberId identifies the subscriber whose
/// kickee-set should gain the (member, room) tuple.
/// </summary>
[RpcTable]
public partial class RoomKickArgs : IRpcSerializable<RoomKickArgs>
{
    /// <summary>
    /// Names the room whose per-member snapshot is evicted. It keeps the same retention key as a
    /// published message's RoomName.
    /// </summary>
    public string RoomName { get; set; } = "";
    /// <summary>
    /// Together with RoomName, this forms the (member, room) pair added to that subscriber's kickee
    /// set. The defaults are empty strings, never null.
    /// </summary>
    public string MemberId { get; set; } = "";
}
