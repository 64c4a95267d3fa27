/*
 * Maps each of sixteen DTO types to its generated serializer, so callers can convert by a runtime
 * Type instead of calling a typed class. Two static dictionaries hold the read and write
 * delegates; the static initializer fills them once, and after that they are only read. Both
 * dictionaries list the same sixteen types. HasDeserializer and HasSerializer let a caller check a
 * type first, TryDeserialize reports an unknown type by returning false, and Serialize assumes the
 * type is registered.
 */
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using System;
using System.Collections.Generic;

namespace MiviDex.Rpc.Generated;

public static class ExternalRpcSerializerRegistry
{
    /// <summary>
    /// Lookup is by exact Type equality, so a derived type or an interface type finds no entry even
    /// when its base type is listed.
    /// </summary>
    private static readonly Dictionary<Type, Func<FlatBufferReader, object?>> _deserializers = new()
    {
        [typeof(CasterPlayerPickDto)] = (reader) => CasterPlayerPickDto_RpcSerializer.Deserialize(reader),
        [typeof(CasterCommandDto)] = (reader) => CasterCommandDto_RpcSerializer.Deserialize(reader),
        [typeof(CasterButtonDto)] = (reader) => CasterButtonDto_RpcSerializer.Deserialize(reader),
        [typeof(CasterPostgameButtonDto)] = (reader) => CasterPostgameButtonDto_RpcSerializer.Deserialize(reader),
        [typeof(CasterActiveOverlayDto)] = (reader) => CasterActiveOverlayDto_RpcSerializer.Deserialize(reader),
        [typeof(CasterRosterEntryDto)] = (reader) => CasterRosterEntryDto_RpcSerializer.Deserialize(reader),
        [typeof(CasterPageStateDto)] = (reader) => CasterPageStateDto_RpcSerializer.Deserialize(reader),
        [typeof(CasterPanelStateDto)] = (reader) => CasterPanelStateDto_RpcSerializer.Deserialize(reader),
        [typeof(BrushPresetDto)] = (reader) => BrushPresetDto_RpcSerializer.Deserialize(reader),
        [typeof(Vector3Dto)] = (reader) => Vector3Dto_RpcSerializer.Deserialize(reader),
        [typeof(DrawingEventDto)] = (reader) => DrawingEventDto_RpcSerializer.Deserialize(reader),
        [typeof(DrawingStrokeDto)] = (reader) => DrawingStrokeDto_RpcSerializer.Deserialize(reader),
        [typeof(DrawingStateDto)] = (reader) => DrawingStateDto_RpcSerializer.Deserialize(reader),
        [typeof(RoomMemberDto)] = (reader) => RoomMemberDto_RpcSerializer.Deserialize(reader),
        [typeof(RoomDto)] = (reader) => RoomDto_RpcSerializer.Deserialize(reader),
        [typeof(RoomListDto)] = (reader) => RoomListDto_RpcSerializer.Deserialize(reader),
    };

    /// <summary>
    /// Each delegate casts its object argument to the key's type, so passing a value of another
    /// type throws InvalidCastException.
    /// </summary>
    private static readonly Dictionary<Type, Func<object, RpcBuffer>> _serializers = new()
    {
        [typeof(CasterPlayerPickDto)] = (obj) => CasterPlayerPickDto_RpcSerializer.Serialize((CasterPlayerPickDto)obj),
        [typeof(CasterCommandDto)] = (obj) => CasterCommandDto_RpcSerializer.Serialize((CasterCommandDto)obj),
        [typeof(CasterButtonDto)] = (obj) => CasterButtonDto_RpcSerializer.Serialize((CasterButtonDto)obj),
        [typeof(CasterPostgameButtonDto)] = (obj) => CasterPostgameButtonDto_RpcSerializer.Serialize((CasterPostgameButtonDto)obj),
        [typeof(CasterActiveOverlayDto)] = (obj) => CasterActiveOverlayDto_RpcSerializer.Serialize((CasterActiveOverlayDto)obj),
        [typeof(CasterRosterEntryDto)] = (obj) => CasterRosterEntryDto_RpcSerializer.Serialize((CasterRosterEntryDto)obj),
        [typeof(CasterPageStateDto)] = (obj) => CasterPageStateDto_RpcSerializer.Serialize((CasterPageStateDto)obj),
        [typeof(CasterPanelStateDto)] = (obj) => CasterPanelStateDto_RpcSerializer.Serialize((CasterPanelStateDto)obj),
        [typeof(BrushPresetDto)] = (obj) => BrushPresetDto_RpcSerializer.Serialize((BrushPresetDto)obj),
        [typeof(Vector3Dto)] = (obj) => Vector3Dto_RpcSerializer.Serialize((Vector3Dto)obj),
        [typeof(DrawingEventDto)] = (obj) => DrawingEventDto_RpcSerializer.Serialize((DrawingEventDto)obj),
        [typeof(DrawingStrokeDto)] = (obj) => DrawingStrokeDto_RpcSerializer.Serialize((DrawingStrokeDto)obj),
        [typeof(DrawingStateDto)] = (obj) => DrawingStateDto_RpcSerializer.Serialize((DrawingStateDto)obj),
        [typeof(RoomMemberDto)] = (obj) => RoomMemberDto_RpcSerializer.Serialize((RoomMemberDto)obj),
        [typeof(RoomDto)] = (obj) => RoomDto_RpcSerializer.Serialize((RoomDto)obj),
        [typeof(RoomListDto)] = (obj) => RoomListDto_RpcSerializer.Serialize((RoomListDto)obj),
    };

    public static bool HasDeserializer(Type type) => _deserializers.ContainsKey(type);
    public static bool HasSerializer(Type type) => _serializers.ContainsKey(type);

    public static bool TryDeserialize(Type type, FlatBufferReader reader, out object? result)
    {
        // For an unregistered type this method never touches the reader, and for a registered type
        // any exception from the generated Deserialize reaches the caller.
        if (_deserializers.TryGetValue(type, out var deserializer))
        {
            result = deserializer(reader);
            return true;
        }
        // The out value must be assigned on every path, so a miss sets it to null and returns
        // false.
        result = null;
        return false;
    }

    /// <summary>
    /// For example, Serialize(typeof(CasterPlayerPickDto), pick) casts pick and returns
    /// CasterPlayerPickDto_RpcSerializer.Serialize(pick), whose writer is finished with 2.
    /// </summary>
    public static RpcBuffer Serialize(Type type, object value)
    {
        // The indexer throws KeyNotFoundException for an unregistered type, so call HasSerializer
        // first when the type is not known in advance.
        return _serializers[type](value);
    }
}
