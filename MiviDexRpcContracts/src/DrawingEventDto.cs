/*
 * Describes a single drawing event for a room: stroke identity and style, timing settings, the
 * stroke's points with per-point game times and pressures, and an anchor network id. WriteFields
 * lays these out in 18 slots. Points go out as a vector of nested Vector3Dto tables, and the two
 * float arrays go out as raw scalar vectors. Deserialize reads the same slots and replaces null
 * vectors with empty arrays.
 */
using System;
using System.Linq;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

[RpcTable]
public class DrawingEventDto : IRpcSerializable<DrawingEventDto>
{
    public string  RoomName      { get; set; } = "";
    public string  EventType     { get; set; } = "";
    public string  StrokeId      { get; set; } = "";
    public string  Color         { get; set; } = "";
    public bool    IsArea        { get; set; }
    public bool    HasOutline    { get; set; }
    public string  FillColor     { get; set; } = "";
    /// <summary>
    /// Width and VanishTime are floats. Layer, TimeMode, StartTip, EndTip and LineStyle are plain
    /// ints passed through without any range check here.
    /// </summary>
    public float   Width         { get; set; }
    public int     Layer         { get; set; }
    public float   VanishTime    { get; set; }
    public int     TimeMode      { get; set; }
    public int     StartTip      { get; set; }
    public int     EndTip        { get; set; }
    public int     LineStyle     { get; set; }
    public Vector3Dto[] Points   { get; set; } = Array.Empty<Vector3Dto>();
    /// <summary>
    /// PointGameTimes and Pressures are vectors separate from Points. Each is written at its own
    /// length and the lengths are never compared, so keeping the indexes aligned is up to the
    /// caller.
    /// </summary>
    public float[]      PointGameTimes { get; set; } = Array.Empty<float>();
    /// <summary>
    /// AnchorNetworkId is the only unsigned field, so it uses WriteUInt and ReadUInt.
    /// </summary>
    public uint    AnchorNetworkId { get; set; }
    public float[] Pressures     { get; set; } = Array.Empty<float>();

    public static IRpcSerializer<DrawingEventDto> Serializer { get; } = new DrawingEventDto__Serializer();

    private sealed class DrawingEventDto__Serializer : IRpcSerializer<DrawingEventDto>
    {
        public RpcBuffer Serialize(DrawingEventDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(18);
        }

        public void WriteFields(FlatBufferWriter writer, DrawingEventDto value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteString(1, value.EventType);
            writer.WriteString(2, value.StrokeId);
            writer.WriteString(3, value.Color);
            writer.WriteBool(4, value.IsArea);
            writer.WriteBool(5, value.HasOutline);
            writer.WriteString(6, value.FillColor);
            writer.WriteFloat(7, value.Width);
            writer.WriteInt(8, value.Layer);
            writer.WriteFloat(9, value.VanishTime);
            writer.WriteInt(10, value.TimeMode);
            writer.WriteInt(11, value.StartTip);
            writer.WriteInt(12, value.EndTip);
            writer.WriteInt(13, value.LineStyle);
            writer.WriteTableVector(14, value.Points, static (w, v) => Vector3Dto.Serializer.WriteFields(w, v));
            // Each float gets a slice of sizeof(float), which is 4 bytes, and is written
            // explicitly as little-endian. The bytes are therefore the same whatever byte order
            // the host uses. A three-element array takes 12 bytes of element data.
            writer.WriteScalarVector(15, value.PointGameTimes, sizeof(float),
                static (s, v) => System.Buffers.Binary.BinaryPrimitives.WriteSingleLittleEndian(s, v));
            writer.WriteUInt(16, value.AnchorNetworkId);
            writer.WriteScalarVector(17, value.Pressures, sizeof(float),
                static (s, v) => System.Buffers.Binary.BinaryPrimitives.WriteSingleLittleEndian(s, v));
        }

        public DrawingEventDto Deserialize(FlatBufferReader reader) => new()
        {
            RoomName       = reader.ReadString(0),
            EventType      = reader.ReadString(1),
            StrokeId       = reader.ReadString(2),
            Color          = reader.ReadString(3),
            IsArea         = reader.ReadBool(4),
            HasOutline     = reader.ReadBool(5),
            FillColor      = reader.ReadString(6),
            Width          = reader.ReadFloat(7),
            Layer          = reader.ReadInt(8),
            VanishTime     = reader.ReadFloat(9),
            TimeMode       = reader.ReadInt(10),
            StartTip       = reader.ReadInt(11),
            EndTip         = reader.ReadInt(12),
            LineStyle      = reader.ReadInt(13),
            Points         = (reader.ReadTableVector(14, static r => Vector3Dto.Serializer.Deserialize(r)) ?? []).ToArray(),
            PointGameTimes = (reader.ReadScalarVector(15, sizeof(float), static s => System.Buffers.Binary.BinaryPrimitives.ReadSingleLittleEndian(s)) ?? []).ToArray(),
            AnchorNetworkId = reader.ReadUInt(16),
            Pressures      = (reader.ReadScalarVector(17, sizeof(float), static s => System.Buffers.Binary.BinaryPrimitives.ReadSingleLittleEndian(s)) ?? []).ToArray(),
        };
    }
}

/// <summary>
/// Holds three floats, X, Y and Z, in a three-slot table. DrawingEventDto writes one per point
/// through WriteFields rather than through Serialize.
/// </summary>
[RpcTable]
public class Vector3Dto : IRpcSerializable<Vector3Dto>
{
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }

    public static IRpcSerializer<Vector3Dto> Serializer { get; } = new Vector3Dto__Serializer();

    private sealed class Vector3Dto__Serializer : IRpcSerializer<Vector3Dto>
    {
        public RpcBuffer Serialize(Vector3Dto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, Vector3Dto value)
        {
            writer.WriteFloat(0, value.X);
            writer.WriteFloat(1, value.Y);
            writer.WriteFloat(2, value.Z);
        }

        public Vector3Dto Deserialize(FlatBufferReader reader) => new()
        {
            X = reader.ReadFloat(0),
            Y = reader.ReadFloat(1),
            Z = reader.ReadFloat(2),
        };
    }
}
