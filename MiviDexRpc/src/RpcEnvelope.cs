/*
 * Encodes and decodes an RPC frame header: magic byte, 16-bit big-endian length, kind byte,
 * optional 32-bit id, and a length-prefixed UTF-8 method or channel name. Factory methods build
 * the four kinds, and GetSerializedLength sizes the buffer that Serialize fills. The two Parse
 * overloads read the same layout, one copying into arrays and one slicing memory, and treat the
 * bytes after 3 plus the declared length as payload. EnsureAvailable guards each variable-length
 * read against truncated input.
 */
using System.Buffers;
using System.Buffers.Binary;
using System.Text;

namespace MiviDex.Rpc;

public class RpcEnvelope
{
    /// <summary>
    /// First byte of every envelope; Parse rejects input whose first byte differs.
    /// </summary>
    public const byte Magic = 0xBB;

    /// <summary>
    /// Null for events; Parse sets it for every kind except Event.
    /// </summary>
    public uint? Id { get; set; }
    public string? Method { get; set; }
    public string? Channel { get; set; }
    public EnvelopeKind Kind { get; set; }

    public static RpcEnvelope Request(uint id, string method) => new()
    {
        Id = id, Method = method, Kind = EnvelopeKind.Request,
    };

    public static RpcEnvelope Response(uint id) => new()
    {
        Id = id, Kind = EnvelopeKind.Response,
    };

    public static RpcEnvelope Error(uint id) => new()
    {
        Id = id, Kind = EnvelopeKind.Error,
    };

    public static RpcEnvelope Event(string channel) => new()
    {
        Channel = channel, Kind = EnvelopeKind.Event,
    };

    /// <summary>
    /// The fixed 4 counts the magic byte, the two length bytes and the kind byte; an id adds 4, and
    /// a name adds 2 plus its UTF-8 byte count, with Method taking precedence over Channel. For
    /// example, Request(7, "ping") gives 4 + 4 + 2 + 4 = 14.
    /// </summary>
    public int GetSerializedLength()
    {
        var len = 4;
        if (Id.HasValue)
            len += 4;
        if (Method != null)
        {
            len += 2;
            len += Encoding.UTF8.GetByteCount(Method);
        }
        else if (Channel != null)
        {
            len += 2;
            len += Encoding.UTF8.GetByteCount(Channel);
        }
        return len;
    }

    /// <summary>
    /// Returns the number of bytes written, which equals GetSerializedLength; the buffer may be
    /// larger, and Parse expects any payload right after the returned offset.
    /// </summary>
    public int Serialize(Span<byte> buffer)
    {
        var len = GetSerializedLength();
        if (buffer.Length < len)
            throw new ArgumentException($"Buffer too small. Need {len}, got {buffer.Length}");

        var offset = 0;
        buffer[offset++] = Magic;
        // The length is not known until the name is written, so its position is remembered and
        // filled in at the end.
        var lenPos = offset;
        buffer[offset++] = 0; // length placeholder
        buffer[offset++] = 0; // length placeholder

        buffer[offset++] = (byte)Kind;

        if (Id.HasValue)
        {
            BinaryPrimitives.WriteUInt32BigEndian(buffer[offset..], Id.Value);
            offset += 4;
        }

        if (Method != null)
        {
            var len16 = Encoding.UTF8.GetByteCount(Method);
            // The name's byte count is written as a 16-bit prefix, so names are limited to 65535
            // UTF-8 bytes.
            BinaryPrimitives.WriteUInt16BigEndian(buffer[offset..], (ushort)len16);
            offset += 2;
            offset += Encoding.UTF8.GetBytes(Method.AsSpan(), buffer[offset..]);
        }
        else if (Channel != null)
        {
            var len16 = Encoding.UTF8.GetByteCount(Channel);
            BinaryPrimitives.WriteUInt16BigEndian(buffer[offset..], (ushort)len16);
            offset += 2;
            offset += Encoding.UTF8.GetBytes(Channel.AsSpan(), buffer[offset..]);
        }

        // The length field covers everything after the first three bytes; for the 14-byte ping
        // request it is 11, so Parse computes payloadEnd = 3 + 11 = 14, the end of the header.
        var payloadLen = offset - 3;
        BinaryPrimitives.WriteUInt16BigEndian(buffer[lenPos..], (ushort)payloadLen);

        return offset;
    }

    public byte[] Serialize()
    {
        var buf = new byte[GetSerializedLength()];
        Serialize(buf);
        return buf;
    }

    /// <summary>
    /// Copying overload: the id, the name and the payload tail are copied into new arrays.
    /// </summary>
    public static (RpcEnvelope envelope, byte[] payload) Parse(byte[] data)
    {
        // Four bytes is the minimum: magic, two length bytes and the kind byte.
        if (data.Length < 4 || data[0] != Magic)
            throw new InvalidDataException("Invalid RPC envelope — missing magic byte");

        var payloadLen = (data[1] << 8) | data[2];
        // The header end comes from the declared length, not from the fields actually parsed.
        var payloadEnd = 3 + payloadLen;

        var offset = 3;
        // The kind byte is cast without a range check; any kind other than Event or Request gets
        // an id but no name.
        var kind = (EnvelopeKind)data[offset++];

        var envelope = new RpcEnvelope { Kind = kind };

        if (kind != EnvelopeKind.Event)
        {
            EnsureAvailable(data.Length, offset, 4);
            var idBytes = new byte[4];
            Array.Copy(data, offset, idBytes, 0, 4);
            // BitConverter reads in machine byte order, so the bytes are reversed on little-endian
            // hosts to decode the big-endian wire value.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(idBytes);
            envelope.Id = BitConverter.ToUInt32(idBytes, 0);
            offset += 4;
        }

        if (kind == EnvelopeKind.Request)
        {
            EnsureAvailable(data.Length, offset, 2);
            var methodLen = (data[offset] << 8) | data[offset + 1];
            offset += 2;
            EnsureAvailable(data.Length, offset, methodLen);
            var methodBytes = new byte[methodLen];
            Array.Copy(data, offset, methodBytes, 0, methodLen);
            envelope.Method = Encoding.UTF8.GetString(methodBytes);
        }
        else if (kind == EnvelopeKind.Event)
        {
            EnsureAvailable(data.Length, offset, 2);
            var channelLen = (data[offset] << 8) | data[offset + 1];
            offset += 2;
            EnsureAvailable(data.Length, offset, channelLen);
            var channelBytes = new byte[channelLen];
            Array.Copy(data, offset, channelBytes, 0, channelLen);
            envelope.Channel = Encoding.UTF8.GetString(channelBytes);
        }

        // If the declared end reaches or passes the end of data, the payload is empty rather than
        // an error.
        var payload = payloadEnd < data.Length
            ? data[payloadEnd..]
            : Array.Empty<byte>();

        return (envelope, payload);
    }

    /// <summary>
    /// Span / Memory overload — parses fixed-width fields straight out of the
    /// ReadOnlyMemory and returns the payload as a slice without copying it.
    /// </summary>
    public static (RpcEnvelope envelope, ReadOnlyMemory<byte> payload) Parse(ReadOnlyMemory<byte> data)
    {
        var span = data.Span;
        if (span.Length < 4 || span[0] != Magic)
            throw new InvalidDataException("Invalid RPC envelope — missing magic byte");

        var payloadLen = (span[1] << 8) | span[2];
        var payloadEnd = 3 + payloadLen;

        var offset = 3;
        var kind = (EnvelopeKind)span[offset++];

        var envelope = new RpcEnvelope { Kind = kind };

        if (kind != EnvelopeKind.Event)
        {
            EnsureAvailable(span.Length, offset, 4);
            // Reads the id big-endian directly, giving the same value as the byte-reversal path of
            // the array overload.
            envelope.Id = BinaryPrimitives.ReadUInt32BigEndian(span[offset..]);
            offset += 4;
        }

        if (kind == EnvelopeKind.Request)
        {
            EnsureAvailable(span.Length, offset, 2);
            var methodLen = (span[offset] << 8) | span[offset + 1];
            offset += 2;
            EnsureAvailable(span.Length, offset, methodLen);
            envelope.Method = Encoding.UTF8.GetString(span.Slice(offset, methodLen));
            offset += methodLen;
        }
        else if (kind == EnvelopeKind.Event)
        {
            EnsureAvailable(span.Length, offset, 2);
            var channelLen = (span[offset] << 8) | span[offset + 1];
            offset += 2;
            EnsureAvailable(span.Length, offset, channelLen);
            envelope.Channel = Encoding.UTF8.GetString(span.Slice(offset, channelLen));
            offset += channelLen;
        }

        // The payload is a slice sharing memory with data, so it reflects any later change to that
        // buffer.
        var payload = payloadEnd < data.Length
            ? data[payloadEnd..]
            : ReadOnlyMemory<byte>.Empty;

        return (envelope, payload);
    }

    /// <summary>
    /// Throws when count bytes from offset do not fit in length; the check is written as count &gt;
    /// length - offset so a large count cannot overflow an addition.
    /// </summary>
    private static void EnsureAvailable(int length, int offset, int count)
    {
        if (offset < 0 || offset > length || count > length - offset)
            throw new InvalidDataException("Invalid RPC envelope — truncated frame");
    }
}
