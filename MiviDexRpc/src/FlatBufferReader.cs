/*
 * Decodes little-endian FlatBuffer-style tables from a byte array by finding each field's position
 * through the table's vtable. The constructor locates the root table and its vtable once. Each
 * typed reader then asks GetFieldOffset for the field's offset and treats zero as absent,
 * returning 0, false or null. Strings, vectors and nested tables are reached through signed 4-byte
 * offsets counted from the position where each offset is stored. A nested table goes through one
 * more forward offset in CreateNestedReader, and the new reader shares the same array. Every
 * vector count is checked against the buffer length before its elements are read.
 */
using System.Buffers.Binary;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace MiviDex.Rpc;

/// <summary>
/// Reads a FlatBuffer table using vtable-based field access.
///
/// FlatBuffer binary layout (little-endian):
///   [0..3]  root_table_offset (int32) — pointer to root table
///   [vtable_offset...] vtable: vtable_size(uint16) + table_size(uint16) + field_offsets(uint16[])
///   [table_start...] table data (fields at their vtable-specified offsets)
///   Strings/vectors at offsets from table_start
/// </summary>
public class FlatBufferReader
{
    /// <summary>
    /// The array is shared, not copied, by every nested reader built from this one, and every
    /// position below is an absolute index into it.
    /// </summary>
    private readonly byte[] _buffer;
    /// <summary>
    /// Absolute index of the table's first byte, where its signed vtable offset is stored; field
    /// offsets are added to this index.
    /// </summary>
    private readonly int _tableStart;
    /// <summary>
    /// Found as table start minus the stored signed offset, so a negative stored value places the
    /// vtable after the table.
    /// </summary>
    private readonly int _vtableStart;
    private readonly int _vtableSize;
    /// <summary>
    /// Number of uint16 field slots in the vtable; any field index at or beyond it is reported as
    /// absent.
    /// </summary>
    private readonly int _fieldCount;

    /// <summary>Wraps a FlatBuffers byte[] payload and caches vtable bounds.</summary>
    /// <param name="buffer">Serialized table bytes.</param>
    public FlatBufferReader(byte[] buffer)
    {
        _buffer = buffer;

        // Root table offset is at position 0
        var rootTableOffset = BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(0, 4));
        // The root offset is used directly as an absolute index, so a stored value of 12 puts the
        // table at byte 12.
        _tableStart = rootTableOffset;

        // Table starts with vtable_offset (int32) pointing to vtable
        var vtableOffsetFromTable = BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(_tableStart, 4));
        // The offset is subtracted, not added: with the table at 12 and a stored value of 8, the
        // vtable starts at byte 4.
        _vtableStart = _tableStart - vtableOffsetFromTable;

        // Read vtable_size at vtable start
        _vtableSize = BinaryPrimitives.ReadUInt16LittleEndian(buffer.AsSpan(_vtableStart, 2));

        // Field count = (vtable_size - 4) / 2 (each field offset is 2 bytes, minus 2+2 bytes for size + data size)
        _fieldCount = (_vtableSize - 4) / 2;
    }

    /// <summary>Internal ctor used to wrap a nested (sub-)table at a known offset.</summary>
    private FlatBufferReader(byte[] buffer, int tableStart)
    {
        _buffer = buffer;
        // Here tableStart is already the table's absolute index, so no root offset is read, unlike
        // in the public constructor.
        _tableStart = tableStart;

        var vtableOffsetFromTable = BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(_tableStart, 4));
        _vtableStart = _tableStart - vtableOffsetFromTable;

        _vtableSize = BinaryPrimitives.ReadUInt16LittleEndian(buffer.AsSpan(_vtableStart, 2));
        // This is derived the same way as in the public constructor: a 10-byte vtable gives (10 -
        // 4) / 2 = 3 field slots.
        _fieldCount = (_vtableSize - 4) / 2;
    }

    /// <summary>
    /// Build a reader over a nested table. The wire format stores an INT (4-byte)
    /// forward offset followed by the nested table's vtable_offset and field data,
    /// so we follow that header before constructing the nested reader.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private FlatBufferReader CreateNestedReader(int nestedStart)
    {
        // nestedStart is where the caller's relative offset landed. A second int32 there is added
        // to that same position, so nestedStart 40 holding 8 gives a table at 48.
        var fwd = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(nestedStart, 4));
        var nestedTable = nestedStart + fwd;
        return new FlatBufferReader(_buffer, nestedTable);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int GetFieldOffset(int fieldIndex)
    {
        // A field index past the end of a shorter vtable reads as absent instead of reading bytes
        // beyond the vtable.
        if (fieldIndex >= _fieldCount)
        {
            return 0; // Field not present
        }

        // Slots follow the two uint16 headers, vtable size and table size. For field 2 of a vtable
        // at 4, the slot is read at 4 + 4 + 2 * 2 = 12.
        var offsetPos = _vtableStart + 4 + (fieldIndex * 2);
        var offset = BinaryPrimitives.ReadUInt16LittleEndian(_buffer.AsSpan(offsetPos, 2));
        // The value is relative to _tableStart, and zero means the field was not written; every
        // reader below depends on that.
        return offset;
    }

    /// <summary>True when the field was written; an omitted scalar otherwise reads as its default.</summary>
    public bool HasField(int fieldIndex) => GetFieldOffset(fieldIndex) != 0;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ReadBool(int fieldIndex)
    {
        // Every scalar reader follows this pattern. An absent field gives the type's zero, and a
        // present one is read at table start plus field offset using the type's width.
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return false;
        }

        // Any nonzero byte reads as true.
        return _buffer[_tableStart + fieldOffset] != 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public byte ReadByte(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return 0;
        }

        return _buffer[_tableStart + fieldOffset];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public short ReadShort(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return 0;
        }

        return BinaryPrimitives.ReadInt16LittleEndian(_buffer.AsSpan(_tableStart + fieldOffset, 2));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ushort ReadUShort(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return 0;
        }

        return BinaryPrimitives.ReadUInt16LittleEndian(_buffer.AsSpan(_tableStart + fieldOffset, 2));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int ReadInt(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return 0;
        }

        return BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(_tableStart + fieldOffset, 4));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public uint ReadUInt(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return 0;
        }

        return BinaryPrimitives.ReadUInt32LittleEndian(_buffer.AsSpan(_tableStart + fieldOffset, 4));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public long ReadLong(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return 0;
        }

        return BinaryPrimitives.ReadInt64LittleEndian(_buffer.AsSpan(_tableStart + fieldOffset, 8));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ulong ReadULong(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return 0;
        }

        return BinaryPrimitives.ReadUInt64LittleEndian(_buffer.AsSpan(_tableStart + fieldOffset, 8));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public float ReadFloat(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return 0f;
        }

        return BinaryPrimitives.ReadSingleLittleEndian(_buffer.AsSpan(_tableStart + fieldOffset, 4));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public double ReadDouble(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return 0;
        }

        return BinaryPrimitives.ReadDoubleLittleEndian(_buffer.AsSpan(_tableStart + fieldOffset, 8));
    }

    /// <summary>
    /// Reads the element count of a vector and checks that the elements fit in the buffer.
    /// </summary>
    private int ReadVectorCount(int vectorStart, int elemSize)
    {
        // The uint32 count is followed directly by the elements. The room left is the buffer
        // length minus the vector start and the count's 4 bytes, divided by the element size. A
        // 100-byte buffer with a vector at 60 and 4-byte elements fits (100 - 60 - 4) / 4 = 9
        // elements, so a count of 10 throws.
        var count = BinaryPrimitives.ReadUInt32LittleEndian(_buffer.AsSpan(vectorStart, 4));
        // Math.Max keeps an elemSize of zero from causing a division by zero.
        var available = (_buffer.Length - vectorStart - 4) / Math.Max(elemSize, 1);
        // Comparing as uint also rejects counts above int.MaxValue before the int cast below.
        if (count > (uint)available)
        {
            throw new InvalidDataException(
                $"Vector at {vectorStart} declares {count} elements but only {available} fit in the buffer");
        }

        return (int)count;
    }

    public string? ReadString(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return null;
        }

        // Field points to string with its own offset
        var fieldPos = _tableStart + fieldOffset;
        // The string's offset is relative to the field's own position, not to the table start.
        var offsetToString = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(fieldPos, 4));
        var stringStart = fieldPos + offsetToString;

        // A string is a uint32 byte length followed by UTF-8 bytes, and exactly len bytes after
        // the length are decoded.
        var len = (int)BinaryPrimitives.ReadUInt32LittleEndian(_buffer.AsSpan(stringStart, 4));
        return Encoding.UTF8.GetString(_buffer, stringStart + 4, len);
    }

    /// <summary>
    /// When the field is absent the deserializer is never called and null is returned. Otherwise
    /// the deserializer gets a reader on the nested table and may itself return null.
    /// </summary>
    public T? ReadTable<T>(int fieldIndex, Func<FlatBufferReader, T?> deserializer)
        where T : class
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return null;
        }

        var fieldPos = _tableStart + fieldOffset;
        var offsetToTable = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(fieldPos, 4));
        // This position is relative to the field. CreateNestedReader then follows another forward
        // offset stored here.
        var tableStart = fieldPos + offsetToTable;
        var nested = CreateNestedReader(tableStart);
        return deserializer(nested);
    }

    /// <summary>
    /// Struct results use the same lookup, wrapped in Nullable so that an absent field can still be
    /// reported as null.
    /// </summary>
    public T? ReadTableStruct<T>(int fieldIndex, Func<FlatBufferReader, T> deserializer)
        where T : struct
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return null;
        }

        var fieldPos = _tableStart + fieldOffset;
        var offsetToTable = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(fieldPos, 4));
        var tableStart = fieldPos + offsetToTable;
        var nested = CreateNestedReader(tableStart);
        return deserializer(nested);
    }

    public IList<T>? ReadTableVector<T>(int fieldIndex, Func<FlatBufferReader, T?> deserializer)
        where T : class
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return null;
        }

        var fieldPos = _tableStart + fieldOffset;
        var offsetToVector = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(fieldPos, 4));
        var vectorStart = fieldPos + offsetToVector;

        // Each element is a 4-byte offset, which is why the element size for the bound check is 4.
        var count = ReadVectorCount(vectorStart, 4);
        var result = new T?[count];

        var indexStart = vectorStart + 4;
        for (var i = 0; i < count; i++)
        {
            var indexPos = indexStart + (i * 4);
            var offsetToItem = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(indexPos, 4));
            // Each element offset is relative to its own slot, so a slot at 68 holding 20 points
            // to 88, which then goes through CreateNestedReader.
            var itemTableStart = indexPos + offsetToItem;
            // Element tables also use the INT-offset-prefixed nested layout.
            var nested = CreateNestedReader(itemTableStart);
            result[i] = deserializer(nested);
        }

        // Elements for which the deserializer returned null stay null in the returned list.
        return result!;
    }

    public IList<T>? ReadTableVectorStruct<T>(int fieldIndex, Func<FlatBufferReader, T> deserializer)
        where T : struct
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return null;
        }

        var fieldPos = _tableStart + fieldOffset;
        var offsetToVector = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(fieldPos, 4));
        var vectorStart = fieldPos + offsetToVector;

        // The bound check again uses 4 because the slots hold offsets; the struct size does not
        // matter here.
        var count = ReadVectorCount(vectorStart, 4);
        var result = new T[count];

        var indexStart = vectorStart + 4;
        for (var i = 0; i < count; i++)
        {
            var indexPos = indexStart + (i * 4);
            var offsetToItem = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(indexPos, 4));
            var itemTableStart = indexPos + offsetToItem;
            // Element structs in a vector are also INT-prefixed nested tables.
            var nested = CreateNestedReader(itemTableStart);
            result[i] = deserializer(nested);
        }

        return result;
    }

    public IList<string>? ReadStringVector(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return null;
        }

        var fieldPos = _tableStart + fieldOffset;
        var offsetToVector = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(fieldPos, 4));
        var vectorStart = fieldPos + offsetToVector;

        var count = ReadVectorCount(vectorStart, 4);
        var result = new List<string>(count);

        var indexStart = vectorStart + 4;
        for (var i = 0; i < count; i++)
        {
            var indexPos = indexStart + (i * 4);
            var offsetToString = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(indexPos, 4));
            // As in table vectors, each string offset is relative to its slot. The string there is
            // a uint32 length followed by UTF-8 bytes.
            var stringStart = indexPos + offsetToString;

            var len = (int)BinaryPrimitives.ReadUInt32LittleEndian(_buffer.AsSpan(stringStart, 4));
            result.Add(Encoding.UTF8.GetString(_buffer, stringStart + 4, len));
        }

        return result;
    }

    public IList<byte>? ReadByteVector(int fieldIndex)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return null;
        }

        var fieldPos = _tableStart + fieldOffset;
        var offsetToVector = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(fieldPos, 4));
        var vectorStart = fieldPos + offsetToVector;

        // Elements are single bytes, so the bound is simply the number of bytes left after the
        // count.
        var count = ReadVectorCount(vectorStart, 1);
        var result = new List<byte>(count);

        for (var i = 0; i < count; i++)
        {
            // Bytes are copied one at a time into a new list, so later writes to the buffer do not
            // show up in the result.
            result.Add(_buffer[vectorStart + 4 + i]);
        }

        return result;
    }

    /// <summary>
    /// elemSize is the width of one element, and reader decodes one element from a span of exactly
    /// that width, for example 8 bytes with BinaryPrimitives.ReadInt64LittleEndian for a vector of
    /// longs.
    /// </summary>
    public IList<T>? ReadScalarVector<T>(int fieldIndex, int elemSize, Func<ReadOnlySpan<byte>, T> reader)
    {
        var fieldOffset = GetFieldOffset(fieldIndex);
        if (fieldOffset == 0)
        {
            return null;
        }

        var fieldPos = _tableStart + fieldOffset;
        var offsetToVector = BinaryPrimitives.ReadInt32LittleEndian(_buffer.AsSpan(fieldPos, 4));
        var vectorStart = fieldPos + offsetToVector;

        var count = ReadVectorCount(vectorStart, elemSize);
        var result = new T[count];

        for (var i = 0; i < count; i++)
        {
            // Element i starts at vectorStart + 4 + i * elemSize, so with the vector at 60 and
            // 8-byte elements, element 2 starts at 80.
            result[i] = reader(_buffer.AsSpan(vectorStart + 4 + (i * elemSize), elemSize));
        }

        return result;
    }
}
