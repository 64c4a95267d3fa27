/*
 * Turns RPC payloads into objects and objects into RPC buffers, in both directions. The numeric
 * primitives, bool and string are handled inline as a single FlatBuffer field at index 0. Any
 * other type is resolved once per runtime type by reflection into a delegate, which is kept in one
 * of two concurrent caches and reused on later calls. Deserialization tries the external registry
 * first, then a public static `Serializer` property (its `Deserialize(FlatBufferReader)`, else a
 * generic `Parse`), then a `Serializer` field. Serialization tries the registry, then a
 * `Serialize` returning `RpcBuffer`, then FlatSharp's `IFlatBufferSerializable`.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using MiviDex.Rpc;
using MiviDex.Rpc.Generated;
using FlatSharp;

namespace MiviDex.Web.Rpc;

public class HybridRpcSerializerProvider : IRpcSerializerProvider
{
    // Cache: Type -> Delegate(ReadOnlyMemory<byte> data) -> object
    private readonly ConcurrentDictionary<Type, Func<ReadOnlyMemory<byte>, object>> _deserializerCache = new();
    
    // Cache: Type -> Delegate(object value) -> RpcBuffer
    private readonly ConcurrentDictionary<Type, Func<object, RpcBuffer>> _serializerCache = new();

    public object Deserialize(Type targetType, ReadOnlyMemory<byte> data)
    {
        var bytes = data.ToArray();
        // Primitives are read from field 0, matching `Serialize`, which writes field 0 and
        // finishes with 1.
        if (targetType == typeof(bool))   return new FlatBufferReader(bytes).ReadBool(0);
        if (targetType == typeof(byte))   return new FlatBufferReader(bytes).ReadByte(0);
        if (targetType == typeof(short))  return new FlatBufferReader(bytes).ReadShort(0);
        if (targetType == typeof(ushort)) return new FlatBufferReader(bytes).ReadUShort(0);
        if (targetType == typeof(int))    return new FlatBufferReader(bytes).ReadInt(0);
        if (targetType == typeof(uint))   return new FlatBufferReader(bytes).ReadUInt(0);
        if (targetType == typeof(long))   return new FlatBufferReader(bytes).ReadLong(0);
        if (targetType == typeof(ulong))  return new FlatBufferReader(bytes).ReadULong(0);
        if (targetType == typeof(float))  return new FlatBufferReader(bytes).ReadFloat(0);
        if (targetType == typeof(double)) return new FlatBufferReader(bytes).ReadDouble(0);
        // A missing or null string comes back as empty, never null.
        if (targetType == typeof(string)) return new FlatBufferReader(bytes).ReadString(0) ?? string.Empty;

        // Get cached compiled serializer boundary delegate
        var compiled = _deserializerCache.GetOrAdd(targetType, type =>
        {
            // The registry is checked first, so a registered deserializer wins over any
            // `Serializer` member on the type.
            if (ExternalRpcSerializerRegistry.HasDeserializer(type))
            {
                return (mem) =>
                {
                    var b = mem.ToArray();
                    ExternalRpcSerializerRegistry.TryDeserialize(type, new FlatBufferReader(b), out var value);
                    return value;
                };
            }

            // Support source-generated RpcSerializer by property or field
            var serializerProp = type.GetProperty("Serializer", BindingFlags.Static | BindingFlags.Public);
            
            if (serializerProp != null)
            {
                var serializerObj = serializerProp.GetValue(null);
                if (serializerObj != null)
                {
                    // Check for native FlatBufferReader Deserialize in RpcSerializer
                    var readerMethod = serializerObj.GetType().GetMethod("Deserialize", new[] { typeof(FlatBufferReader) });
                    if (readerMethod != null)
                    {
                        return (mem) =>
                        {
                            var reader = new FlatBufferReader(mem.ToArray());
                            return readerMethod.Invoke(serializerObj, new object[] { reader })!;
                        };
                    }

                    // This is the fallback for serializers exposing a one-parameter generic
                    // `Parse`. It is closed over `ArrayInputBuffer`, and `MakeGenericMethod`
                    // throws if that `Parse` is not generic.
                    var bufferType = typeof(ArrayInputBuffer);
                    var parseInstanceMethod = serializerObj.GetType().GetMethods()
                        .FirstOrDefault(m => m.Name == "Parse" && m.GetParameters().Length == 1);
                    
                    if (parseInstanceMethod != null)
                    {
                        var parseGenericMethod = parseInstanceMethod.MakeGenericMethod(bufferType);
                        return (mem) =>
                        {
                            // Each call wraps a fresh copy of the bytes in a new
                            // `ArrayInputBuffer`.
                            var buffer = Activator.CreateInstance(bufferType, mem.ToArray());
                            return parseGenericMethod.Invoke(serializerObj, new[] { buffer })!;
                        };
                    }
                }
            }

            // This is reached when there is no such property, when it returns null, or when
            // neither method was found on it. `First` throws if the field's object has no
            // one-parameter `Parse`.
            var serializerField = type.GetField("Serializer");
            if (serializerField != null)
            {
                var serializerObj = serializerField.GetValue(null);
                var bufferType = typeof(ArrayInputBuffer);
                var parseMethod = serializerObj!.GetType().GetMethods()
                    .First(m => m.Name == "Parse" && m.GetParameters().Length == 1)
                    .MakeGenericMethod(bufferType);

                return (mem) =>
                {
                    var buffer = Activator.CreateInstance(bufferType, mem.ToArray());
                    return parseMethod.Invoke(serializerObj, new[] { buffer })!;
                };
            }

            // A throw inside the factory stores nothing, so the whole lookup runs again, and
            // throws again, on each later call for this type.
            throw new InvalidOperationException($"No serializer found for type {type.Name}");
        });

        return compiled(data);
    }

    public RpcBuffer Serialize(object value)
    {
        // A null value throws here, before any branch.
        var valueType = value.GetType();

        var writer = new FlatBufferWriter();
        // Each primitive goes into field 0. `Finish(1)` is one past that index, which
        // `Deserialize` reads back at field 0.
        switch (value)
        {
            case bool b:   writer.WriteBool(0, b); return writer.Finish(1);
            case byte by:  writer.WriteByte(0, by); return writer.Finish(1);
            case short s:  writer.WriteShort(0, s); return writer.Finish(1);
            case ushort us:writer.WriteUShort(0, us); return writer.Finish(1);
            case int i:    writer.WriteInt(0, i); return writer.Finish(1);
            case uint ui:  writer.WriteUInt(0, ui); return writer.Finish(1);
            case long l:   writer.WriteLong(0, l); return writer.Finish(1);
            case ulong ul: writer.WriteULong(0, ul); return writer.Finish(1);
            case float f:  writer.WriteFloat(0, f); return writer.Finish(1);
            case double d: writer.WriteDouble(0, d); return writer.Finish(1);
            case string str: writer.WriteString(0, str); return writer.Finish(1);
        }

        // The cache is keyed by runtime type, so a derived class gets its own entry and its own
        // lookup.
        var compiled = _serializerCache.GetOrAdd(valueType, t =>
        {
            if (ExternalRpcSerializerRegistry.HasSerializer(t))
            {
                return (obj) => ExternalRpcSerializerRegistry.Serialize(t, obj);
            }

            var serializerProp = t.GetProperty("Serializer", BindingFlags.Static | BindingFlags.Public);
            if (serializerProp != null)
            {
                var serializerObj = serializerProp.GetValue(null);
                if (serializerObj != null)
                {
                    var serializeMethod = serializerObj.GetType().GetMethod("Serialize");
                    // A `Serialize` with any other return type is skipped, and the code falls
                    // through to the FlatSharp check.
                    if (serializeMethod != null && serializeMethod.ReturnType == typeof(RpcBuffer))
                    {
                        return (obj) => (RpcBuffer)serializeMethod.Invoke(serializerObj, new[] { obj })!;
                    }
                }
            }

            // Handle FlatSharp generated serializers (interface requirements on type)
            if (typeof(IFlatBufferSerializable).IsAssignableFrom(t))
            {
                return (obj) =>
                {
                    var serializable = (IFlatBufferSerializable)obj;
                    // `GetMaxSize` is an upper bound. The rented array can be larger still, so
                    // `written` is what marks the used length passed to `RpcBuffer`.
                    var size = serializable.Serializer.GetMaxSize(obj);
                    var rented = System.Buffers.ArrayPool<byte>.Shared.Rent(size);
                    var written = serializable.Serializer.Write(default(SpanWriter), rented.AsSpan(), obj);
                    return new RpcBuffer(rented, written, true);
                };
            }

            throw new InvalidOperationException($"No serializer found for type {t.Name}");
        });

        return compiled(value);
    }
}
