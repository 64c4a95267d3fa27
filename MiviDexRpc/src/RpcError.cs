/*
 * Represents a coded error with a message and reads and writes its binary frame: 0xEE, a 16-bit
 * payload length, a 32-bit id, a 32-bit signed code and a length-prefixed UTF-8 message, all
 * big-endian. Factory methods set codes such as 404 or 503 and leave Id at zero.
 * GetSerializedLength sizes the array that Serialize() fills, and the two Parse overloads read the
 * same layout back.
 */
using System.Buffers;
using System.Buffers.Binary;
using System.Text;

namespace MiviDex.Rpc;

public class RpcError
{
    /// <summary>
    /// The factories do not set it, so it stays 0 until assigned.
    /// </summary>
    public uint Id { get; set; }
    public int Code { get; set; }
    public string Message { get; set; }

    public static RpcError NotFound(string message) => new() { Code = 404, Message = message };
    public static RpcError Conflict(string message) => new() { Code = 409, Message = message };
    public static RpcError Unauthorized(string message) => new() { Code = 401, Message = message };
    public static RpcError BadRequest(string message) => new() { Code = 400, Message = message };

    public static RpcError Backpressure() => new() { Code = 503, Message = "backpressure" };

    /// <summary>
    /// The channel is appended to a fixed prefix; LaneOverflow("ticks") yields code 509 and Message
    /// "lane_overflow:ticks".
    /// </summary>
    public static RpcError LaneOverflow(string channel) =>
        new() { Code = 509, Message = "lane_overflow:" + channel };

    public static RpcError Internal(string message) => new() { Code = 500, Message = message };

    // ===== Binary serialization =====

    public int GetSerializedLength()
    {
        var msgByteCount = Encoding.UTF8.GetByteCount(Message);
        // The fixed part is 13 bytes, so a 5-byte message such as "abcde" gives 18.
        return 1/*magic*/
             + 2/*payload length*/
             + 4/*id*/
             + 4/*code*/
             + 2/*messageLen*/
             + msgByteCount;
    }

    /// <summary>
    /// No size check is made here, so the buffer must hold at least GetSerializedLength bytes or a
    /// write fails partway.
    /// </summary>
    public int Serialize(Span<byte> buffer)
    {
        var msgByteCount = Encoding.UTF8.GetByteCount(Message);

        var offset = 0;

        // magic byte
        buffer[offset++] = 0xEE;

        // payload length
        var payloadEnd = 4/*id*/ + 4/*code*/ + 2/*msgLen*/ + msgByteCount;
        // Counts the bytes after the 3-byte prefix: 10 fixed plus the message, which is 15 for
        // "abcde"; Parse skips this field and relies on msgLen.
        BinaryPrimitives.WriteUInt16BigEndian(buffer[offset..], (ushort)payloadEnd);
        offset += 2;

        // id
        BinaryPrimitives.WriteUInt32BigEndian(buffer[offset..], Id);
        offset += 4;

        // code
        BinaryPrimitives.WriteInt32BigEndian(buffer[offset..], Code);
        offset += 4;

        // message length prefix
        BinaryPrimitives.WriteUInt16BigEndian(buffer[offset..], (ushort)msgByteCount);
        offset += 2;

        // message bytes
        Encoding.UTF8.GetBytes(Message.AsSpan(), buffer[offset..]);
        // Advances by the precomputed count, which equals what GetBytes writes for the same
        // string.
        offset += msgByteCount;

        return offset;
    }

    public byte[] Serialize()
    {
        var buf = new byte[GetSerializedLength()];
        Serialize(buf);
        return buf;
    }

    /// <summary>
    /// Parse the RPC error-response bytes produced by <see cref="Serialize()"/>.
    /// Wire layout: <c>[0xEE][payloadLen:2][id:4][code:4][msgLen:2][message]</c>.
    /// </summary>
    public static RpcError Parse(byte[] bytes)
    {
        // 13 is the fixed part, so a frame with an empty message is exactly 13 bytes.
        if (bytes.Length < 13 || bytes[0] != 0xEE)
            throw new InvalidDataException($"Invalid RpcError format");
        var span = bytes.AsSpan();
        var offset = 1 + 2; // skip magic + length prefix
        var id = BinaryPrimitives.ReadUInt32BigEndian(span[offset..]);
        offset += 4;
        var code = BinaryPrimitives.ReadInt32BigEndian(span[offset..]);
        offset += 4;
        var msgLen = BinaryPrimitives.ReadUInt16BigEndian(span[offset..]);
        offset += 2;
        // The message is checked against the bytes actually present; the declared payload length
        // is not consulted, and bytes past the message are ignored.
        if (msgLen > span.Length - offset)
            throw new InvalidDataException("Invalid RpcError format");
        var message = Encoding.UTF8.GetString(span[offset..(offset + msgLen)]);
        return new RpcError { Id = id, Code = code, Message = message };
    }

    /// <summary>
    /// Memory overload with the same checks; the message is decoded straight from the slice.
    /// </summary>
    public static RpcError Parse(ReadOnlyMemory<byte> data)
    {
        var span = data.Span;
        if (span.Length < 13 || span[0] != 0xEE)
            throw new InvalidDataException("Invalid RpcError format");
        var offset = 1 + 2; // skip magic + length prefix
        var id = BinaryPrimitives.ReadUInt32BigEndian(span[offset..]);
        offset += 4;
        var code = BinaryPrimitives.ReadInt32BigEndian(span[offset..]);
        offset += 4;
        var msgLen = BinaryPrimitives.ReadUInt16BigEndian(span[offset..]);
        offset += 2;
        if (msgLen > span.Length - offset)
            throw new InvalidDataException("Invalid RpcError format");
        var message = Encoding.UTF8.GetString(span.Slice(offset, msgLen));
        return new RpcError { Id = id, Code = code, Message = message };
    }
}
