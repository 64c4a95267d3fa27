namespace MiviDex.Rpc.Generated;

/// <summary>Maps contract DTO types to binary serializers at runtime.</summary>
public static class ExternalRpcSerializerRegistry
{
    /// <summary>
    /// Both maps are keyed by the exact runtime type. A base or derived type does not match.
    /// </summary>
    private static readonly Dictionary<Type, Func<object, RpcBuffer>> _serializers = new();
    private static readonly Dictionary<Type, Func<FlatBufferReader, object>> _deserializers = new();

    /// <summary>
    /// Throws KeyNotFoundException when no serializer is registered for the type; call
    /// HasSerializer first when that is possible.
    /// </summary>
    public static RpcBuffer Serialize(Type type, object value) => _serializers[type](value);

    public static bool TryDeserialize(Type type, FlatBufferReader reader, out object result)
    {
        if (_deserializers.TryGetValue(type, out var deserializer))
        {
            result = deserializer(reader);
            return true;
        }

        // On false, result is null despite the non-nullable signature, so callers must check the
        // return value.
        result = null!;
        return false;
    }

    public static bool HasSerializer(Type type) => _serializers.ContainsKey(type);
    public static bool HasDeserializer(Type type) => _deserializers.ContainsKey(type);
}
