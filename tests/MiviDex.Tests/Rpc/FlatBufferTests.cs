using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Tests.Rpc;

public class FlatBufferTests
{
    private sealed class Point
    {
        public int X { get; set; }
        public string? Name { get; set; }
    }

    /// <summary>
    /// The Point table uses slot 0 for X and slot 1 for Name.
    /// </summary>
    private static void WritePoint(FlatBufferWriter w, Point p)
    {
        w.WriteInt(0, p.X);
        w.WriteString(1, p.Name);
    }

    private static Point ReadPoint(FlatBufferReader r) => new() { X = r.ReadInt(0), Name = r.ReadString(1) };

    [Fact]
    public void Every_field_kind_round_trips()
    {
        var writer = new FlatBufferWriter();
        writer.WriteBool(0, true);
        writer.WriteByte(1, 200);
        writer.WriteShort(2, -3);
        writer.WriteUShort(3, 65000);
        writer.WriteInt(4, -70000);
        // 4,000,000,000 exceeds int.MaxValue and -5,000,000,000 is below int.MinValue, so these
        // slots test the unsigned and 64-bit paths.
        writer.WriteUInt(5, 4000000000);
        writer.WriteLong(6, -5_000_000_000);
        writer.WriteULong(7, ulong.MaxValue - 1);
        writer.WriteFloat(8, 1.5f);
        writer.WriteDouble(9, -2.25);
        // A non-ASCII character makes sure the string round-trips beyond plain ASCII.
        writer.WriteString(10, "héllo");
        writer.WriteTable(11, new Point { X = 7, Name = "nested" }, WritePoint);
        // The middle point has no Name and must read back null, not empty.
        writer.WriteTableVector(12, new List<Point> { new() { X = 1, Name = "a" }, new() { X = 2 }, new() { X = 3, Name = "ccc" } }, WritePoint);
        // The empty string must stay "" rather than turning into null.
        writer.WriteStringVector(13, new List<string?> { "x", "", "yz" });
        writer.WriteByteVector(14, new List<byte> { 1, 2, 3 });
        // Each float element takes 4 bytes and is written little-endian.
        writer.WriteScalarVector<float>(15, new List<float> { 0.5f, 4f }, 4, (s, v) => BinaryPrimitives.WriteSingleLittleEndian(s, v));
        writer.WriteTableStruct(16, (int?)9, (w, v) => w.WriteInt(0, v));
        // Slot 17 stays unset and slot 18 is past the written fields.
        using var buffer = writer.Finish(19);

        var reader = new FlatBufferReader(buffer.Span.ToArray());
        Assert.True(reader.ReadBool(0));
        Assert.Equal(200, reader.ReadByte(1));
        Assert.Equal(-3, reader.ReadShort(2));
        Assert.Equal(65000, reader.ReadUShort(3));
        Assert.Equal(-70000, reader.ReadInt(4));
        Assert.Equal(4000000000u, reader.ReadUInt(5));
        Assert.Equal(-5_000_000_000, reader.ReadLong(6));
        Assert.Equal(ulong.MaxValue - 1, reader.ReadULong(7));
        Assert.Equal(1.5f, reader.ReadFloat(8));
        Assert.Equal(-2.25, reader.ReadDouble(9));
        Assert.Equal("héllo", reader.ReadString(10));
        var nested = reader.ReadTable(11, ReadPoint)!;
        Assert.Equal((7, "nested"), (nested.X, nested.Name));
        var points = reader.ReadTableVector(12, ReadPoint)!;
        Assert.Equal(new[] { (1, "a"), (2, (string?)null), (3, "ccc") }, points.Select(p => (p.X, p.Name)));
        Assert.Equal(new[] { "x", "", "yz" }, reader.ReadStringVector(13));
        Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadByteVector(14));
        Assert.Equal(new[] { 0.5f, 4f }, reader.ReadScalarVector(15, 4, s => BinaryPrimitives.ReadSingleLittleEndian(s)));
        Assert.Equal(9, reader.ReadTableStruct(16, r => r.ReadInt(0)));
        Assert.Null(reader.ReadString(17));
        // An unset scalar reads back as its default, 0.
        Assert.Equal(0, reader.ReadInt(18));
        // A slot far past the table's field count reads as null rather than throwing.
        Assert.Null(reader.ReadTableStruct(40, r => r.ReadInt(0)));
    }

    [Fact]
    public void Empty_tables_read_back_as_all_defaults()
    {
        // A table with zero fields still reads; every slot comes back as its default.
        using var empty = new FlatBufferWriter().Finish(0);
        var reader = new FlatBufferReader(empty.Span.ToArray());
        Assert.Null(reader.ReadString(0));

        var writer = new FlatBufferWriter();
        // A nested table with no fields is still present, so ReadTable returns a Point whose
        // fields are defaults.
        writer.WriteTable(0, new Point(), (_, _) => { });
        using var outer = writer.Finish(1);
        Assert.Equal(0, new FlatBufferReader(outer.Span.ToArray()).ReadTable(0, ReadPoint)!.X);
    }
}
