using System.Buffers;

namespace MiviDex.Rpc;

public enum EnvelopeKind : byte
{
    Request = 0,
    Response = 1,
    Error = 2,
    Event = 3
}

/// <summary>
/// Lane picks buffering: State keeps only the newest, Ordered queues and counts drops.
/// </summary>
public enum RpcLane : byte
{
    Control = 0,
    Ordered = 1,
    State = 2,

    // The contracts' other names: the latest, lossy or in-place value of a state; the stream of a
    // subscription; a plain request.
    Latest = State,
    Lossy = State,
    InPlace = State,
    Stream = Ordered,
    Request = Control
}

public enum RpcDispatch : byte
{
    Sequential = 0,
    Concurrent = 1,

    // The contracts' other names: a priority or per-instance call is not queued behind slower ones;
    // a per-tenant, server, local or default call runs in order on its caller's connection.
    Priority = Concurrent,
    Instance = Concurrent,
    PerTenant = Sequential,
    Server = Sequential,
    Local = Sequential,
    Default = Sequential
}

public interface IRpcCoalescable
{
    bool CanCoalesce { get; }
}

public interface IRpcSerializerProvider
{
    RpcBuffer Serialize(object value);
    object Deserialize(Type targetType, ReadOnlyMemory<byte> data);
}

public interface IRpcSerializable<T>
{
    /// <summary>
    /// Each serializable type exposes its serializer statically, so no instance is needed to find
    /// it.
    /// </summary>
    static abstract IRpcSerializer<T> Serializer { get; }
}

public interface IRpcSerializer<T>
{
    RpcBuffer Serialize(T value);
    void WriteFields(FlatBufferWriter writer, T value);
    T Deserialize(FlatBufferReader reader);
}
