/*
 * Collects a table's fields by index into a FieldValue array, keeping scalars inline and leaving
 * string encoding until output, then lays them out as a FlatBuffers table: root offset, vtable,
 * table data, then out-of-line data for strings, vectors and nested tables. Nested tables and
 * table vectors are serialized straight away into byte arrays by a rented child writer, so their
 * sizes are known when the parent is measured. CalculateSize sizes the buffer and FinishTo fills
 * it, so both must see the same field count and field contents. One spare writer per thread is
 * cached through Rent and Return, and Return resets it.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace MiviDex.Rpc;

public partial class FlatBufferWriter
{
    /// <summary>
    /// Clears only the slots in use, up to _fieldCount, so references to strings, lists and arrays
    /// are released while the array keeps its grown capacity.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < _fieldCount; i++)
            _fields[i] = default;
        _fieldCount = 0;
    }
    /// <summary>
    /// One spare writer per thread; Rent empties the slot, so a writer taken from Rent is not
    /// handed out again until it is returned.
    /// </summary>
    [ThreadStatic]
    private static FlatBufferWriter? t_cachedWriter;

    /// <summary>
    /// One past the highest index written since the last Reset; slots below it that were never
    /// written keep Kind None and are skipped when sizing.
    /// </summary>
    private int _fieldCount;

    internal int FieldCount => _fieldCount;

    private enum FieldKind : byte
    {
        None = 0,
        Scalar = 1,
        String = 2,
        Table = 3,
        ByteVector = 4,
        ScalarVector = 5,
        StringVector = 6,
        TableVector = 7,
    }

    /// <summary>
    /// Which members matter depends on Kind: Scalar uses ScalarSize and InlineScalar, ScalarVector
    /// uses ScalarSize and Data, String uses StringValue, Table and ByteVector use Data,
    /// StringVector uses StringVector, and TableVector uses the three TableVector arrays.
    /// </summary>
    private struct FieldValue
    {
        public FieldKind Kind;
        public int ScalarSize;
        public ulong InlineScalar; // Inlines up to 64-bit primitives
        public string? StringValue;
        public byte[] Data; // For tables and vectors
        public byte[] TableVectorBuffer;
        public int[] TableVectorOffsets;
        public int[] TableVectorLengths;
        public IList<string>? StringVector; // For zero-copy string vector serialization
    }

    /// <summary>
    /// Finish returns this single array for every empty table, unpooled, so nothing may write into
    /// it.
    /// </summary>
    private static readonly byte[] EmptyResult = BuildEmptyTable();

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static FlatBufferWriter Rent()
    {
        // Only one writer is cached per thread; when the slot is empty, as during nested table
        // writes, a new writer is allocated.
        var cached = t_cachedWriter;
        if (cached != null)
        {
            t_cachedWriter = null;
            return cached;
        }
        return new FlatBufferWriter();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static void Return(FlatBufferWriter writer)
    {
        // Reset runs before caching so the next Rent starts empty; a writer already in the slot is
        // replaced and left to the garbage collector.
        writer.Reset();
        t_cachedWriter = writer;
    }

    private static byte[] BuildEmptyTable()
    {
        // 12 bytes: root offset 8, a 4-byte vtable with no fields, then the table whose soffset of
        // 4 points back to that vtable.
        byte[] buffer = new byte[12];
        // Root offset
        BinaryPrimitives.WriteInt32LittleEndian(buffer.AsSpan(0), 8);
        // V-Table
        BinaryPrimitives.WriteUInt16LittleEndian(buffer.AsSpan(4), 4); // vtable size
        BinaryPrimitives.WriteUInt16LittleEndian(buffer.AsSpan(6), 4); // object size
        BinaryPrimitives.WriteInt32LittleEndian(buffer.AsSpan(8), 4);  // soffset to vtable
        return buffer;
    }

    /// <summary>
    /// Slot i holds the field at table index i; it starts at 8 slots and grows in EnsureField.
    /// </summary>
    private FieldValue[] _fields = new FieldValue[8];

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private ref FieldValue EnsureField(int index)
    {
        // Growth example: with 8 slots and index 20, Math.Max(16, 21) gives 21 slots, because
        // doubling alone would not reach the index.
        if (index >= _fields.Length)
        {
            int newSize = Math.Max(_fields.Length * 2, index + 1);
            System.Array.Resize(ref _fields, newSize);
        }
        // Writing a lower index never shrinks the count.
        if (index >= _fieldCount)
        {
            _fieldCount = index + 1;
        }
        return ref _fields[index];
    }

    // ── Explicit Index Scalars ──────────────────────────────────────────────

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void WriteBool(int index, bool value)
    {
        // Scalars are kept zero-extended in InlineScalar, with ScalarSize giving the width
        // CalculateSize reserves for them in the table.
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Scalar; f.ScalarSize = 1; f.InlineScalar = value ? 1UL : 0UL;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void WriteByte(int index, byte value)
    {
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Scalar; f.ScalarSize = 1; f.InlineScalar = value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void WriteShort(int index, short value)
    {
        ref var f = ref EnsureField(index);
        // Casting through ushort stops sign extension, so -1 is stored as 0xFFFF rather than with
        // all 64 bits set; WriteInt does the same through uint.
        f.Kind = FieldKind.Scalar; f.ScalarSize = 2; f.InlineScalar = (ulong)(ushort)value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void WriteUShort(int index, ushort value)
    {
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Scalar; f.ScalarSize = 2; f.InlineScalar = value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void WriteInt(int index, int value)
    {
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Scalar; f.ScalarSize = 4; f.InlineScalar = (uint)value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void WriteUInt(int index, uint value)
    {
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Scalar; f.ScalarSize = 4; f.InlineScalar = value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void WriteLong(int index, long value)
    {
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Scalar; f.ScalarSize = 8; f.InlineScalar = (ulong)value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void WriteULong(int index, ulong value)
    {
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Scalar; f.ScalarSize = 8; f.InlineScalar = value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void WriteFloat(int index, float value)
    {
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Scalar; f.ScalarSize = 4;
        // Stores the IEEE bit pattern, not a numeric conversion, so 1.0f is kept as 0x3F800000.
        f.InlineScalar = (uint)BitConverter.SingleToInt32Bits(value);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void WriteDouble(int index, double value)
    {
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Scalar; f.ScalarSize = 8;
        f.InlineScalar = (ulong)BitConverter.DoubleToInt64Bits(value);
    }

    // ── Explicit Index Complex Types ────────────────────────────────────────

    public void WriteString(int index, string? value)
    {
        // A null string leaves the slot as it was, so an unwritten field stays absent rather than
        // becoming an empty string.
        if (value == null) return;
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.String;
        // Only the reference is stored; UTF-8 encoding happens in GetFieldDataSize and again in
        // WriteFieldDataTo.
        f.StringValue = value;
    }

    public void WriteTable<T>(int index, T? value, Action<FlatBufferWriter, T> writeFields) where T : class
    {
        if (value == null) return;
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Table;
        // The nested table is finished right away into an array sized exactly by CalculateSize, so
        // the parent can size it from Data.Length; the child writer then goes back to the
        // per-thread cache.
        var nested = Rent();
        writeFields(nested, value);
        int fields = nested.FieldCount;
        int size = nested.CalculateSize(fields);
        f.Data = new byte[size];
        nested.FinishTo(f.Data, fields);
        Return(nested);
    }

    public void WriteTableStruct<T>(int index, T? value, Action<FlatBufferWriter, T> writeFields) where T : struct
    {
        // With no value the field is not written.
        if (!value.HasValue) return;
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Table;
        var nested = Rent();
        writeFields(nested, value.Value);
        int fields = nested.FieldCount;
        int size = nested.CalculateSize(fields);
        f.Data = new byte[size];
        nested.FinishTo(f.Data, fields);
        Return(nested);
    }

    public void WriteTableStruct<T>(int index, T value, Action<FlatBufferWriter, T> writeFields) where T : struct
    {
        // Unlike the nullable overload, this always writes a table, even for a default struct.
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.Table;
        var nested = Rent();
        writeFields(nested, value);
        int fields = nested.FieldCount;
        int size = nested.CalculateSize(fields);
        f.Data = new byte[size];
        nested.FinishTo(f.Data, fields);
        Return(nested);
    }

    public void WriteStringVector(int index, IList<string?>? values)
    {
        if (values == null) return;
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.StringVector;
        // The list is referenced, not copied: its count and strings are read when sizing and again
        // when writing, so it must not change in between. Null entries are encoded as empty
        // strings.
        f.StringVector = values;
    }

    public void WriteByteVector(int index, IList<byte>? values)
    {
        if (values == null) return;
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.ByteVector;
        int count = values.Count;
        // The bytes are copied, so later changes to the source list do not reach the output.
        byte[] buf = new byte[count];
        for (int i = 0; i < count; i++) buf[i] = values[i];
        f.Data = buf;
    }

    public void WriteScalarVector<T>(int index, IList<T>? values, int elemSize, Action<Span<byte>, T> writer)
    {
        if (values == null) return;
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.ScalarVector;
        f.ScalarSize = elemSize;
        int count = values.Count;
        // Each element gets an elemSize-byte slot filled by the callback; three ints with elemSize
        // 4 give 12 bytes, and the count is later recovered as 12 / 4 = 3.
        byte[] buf = new byte[count * elemSize];
        for (int i = 0; i < count; i++) writer(buf.AsSpan(i * elemSize, elemSize), values[i]);
        f.Data = buf;
    }

    public void WriteTableVector<T>(int index, IList<T>? values, Action<FlatBufferWriter, T> writeFields) where T : class
    {
        if (values == null) return;
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.TableVector;
        int count = values.Count;
        var nested = Rent();
        // Up to 32 elements keep their sizes and field counts on the stack; larger vectors
        // allocate arrays.
        Span<int> sizes = count <= 32 ? stackalloc int[count] : new int[count];
        Span<int> fieldCounts = count <= 32 ? stackalloc int[count] : new int[count];
        int capacity = 0;
        // The first pass measures every element so one array can hold them all; each size is
        // rounded up to 4, so sizes 10 and 16 give capacity 12 + 16 = 28.
        for (int i = 0; i < count; i++)
        {
            // The same child writer serves every element, so it is reset before each one.
            nested.Reset();
            writeFields(nested, values[i]);
            fieldCounts[i] = nested.FieldCount;
            sizes[i] = nested.CalculateSize(fieldCounts[i]);
            capacity += (sizes[i] + 3) & ~3;
        }

        byte[] buf = new byte[capacity];
        int[] offsets = new int[count];
        int[] lens = new int[count];
        int pos = 0;
        // The second pass runs writeFields again and serializes into the shared buffer; with sizes
        // 10 and 16 the offsets are 0 and 12 and the lengths stay unpadded at 10 and 16.
        for (int i = 0; i < count; i++)
        {
            nested.Reset();
            writeFields(nested, values[i]);
            // Each slot was sized for the field count measured in the first pass, so a different
            // count on the second call aborts the whole vector.
            if (nested.FieldCount != fieldCounts[i])
            {
                throw new InvalidOperationException(
                    $"FlatBufferWriter.WriteTableVector: element {i} wrote {nested.FieldCount} fields during serialization " +
                    $"but {fieldCounts[i]} during measurement. writeFields must be deterministic — was the value mutated concurrently?");
            }
            offsets[i] = pos;
            lens[i] = sizes[i];
            int written = nested.FinishTo(buf.AsSpan(pos, sizes[i]), fieldCounts[i]);
            // Advancing by the padded length makes every element start on a 4-byte boundary within
            // the buffer.
            pos += (written + 3) & ~3;
        }
        Return(nested);
        f.TableVectorBuffer = buf;
        f.TableVectorOffsets = offsets;
        f.TableVectorLengths = lens;
    }

    public void WriteTableVectorStruct<T>(int index, IList<T>? values, Action<FlatBufferWriter, T> writeFields) where T : struct
    {
        if (values == null) return;
        ref var f = ref EnsureField(index);
        f.Kind = FieldKind.TableVector;
        int count = values.Count;
        var nested = Rent();
        Span<int> sizes = count <= 32 ? stackalloc int[count] : new int[count];
        Span<int> fieldCounts = count <= 32 ? stackalloc int[count] : new int[count];
        int capacity = 0;
        for (int i = 0; i < count; i++)
        {
            nested.Reset();
            writeFields(nested, values[i]);
            fieldCounts[i] = nested.FieldCount;
            sizes[i] = nested.CalculateSize(fieldCounts[i]);
            capacity += (sizes[i] + 3) & ~3;
        }

        byte[] buf = new byte[capacity];
        int[] offsets = new int[count];
        int[] lens = new int[count];
        int pos = 0;
        for (int i = 0; i < count; i++)
        {
            nested.Reset();
            writeFields(nested, values[i]);
            if (nested.FieldCount != fieldCounts[i])
            {
                throw new InvalidOperationException(
                    $"FlatBufferWriter.WriteTableVectorStruct: element {i} wrote {nested.FieldCount} fields during serialization " +
                    $"but {fieldCounts[i]} during measurement. writeFields must be deterministic — was the value mutated concurrently?");
            }
            offsets[i] = pos;
            lens[i] = sizes[i];
            int written = nested.FinishTo(buf.AsSpan(pos, sizes[i]), fieldCounts[i]);
            pos += (written + 3) & ~3;
        }
        Return(nested);
        f.TableVectorBuffer = buf;
        f.TableVectorOffsets = offsets;
        f.TableVectorLengths = lens;
    }

    // ── BUILD ENGINE ──

    public int CalculateSize(int fieldCount)
    {
        // A table with no fields is always the 12-byte EmptyResult.
        if (fieldCount == 0) return EmptyResult.Length;
        // The vtable holds a 2-byte vtable size, a 2-byte object size, then one 2-byte slot for
        // every index below fieldCount, absent ones included.
        int vtableSize = 4 + (fieldCount * 2);
        int tableDataSize = 4;
        // Root offset (4) plus vtable plus the table's 4-byte soffset; tableDataSize starts at 4
        // to count that soffset.
        int totalSize = 4 + vtableSize + 4;

        for (int i = 0; i < fieldCount; i++)
        {
            // fieldCount may be larger than the number of slots written; such indices cost only a
            // vtable entry.
            if (i >= _fieldCount) continue;
            ref var field = ref _fields[i];
            if (field.Kind == FieldKind.None) continue;

            // Scalars take their own width and every other kind a 4-byte offset, aligned to that
            // width from the table start. Example with an int, a byte and a long: 4 to 8, 8 to 9,
            // then 7 padding bytes put the long at 16 and end at 24, so totalSize is 4 + 10 + 4 +
            // 20 = 38.
            int size = field.Kind == FieldKind.Scalar ? field.ScalarSize : 4;
            int pad = (size - (tableDataSize % size)) % size;
            tableDataSize += pad + size;
            totalSize += pad + size;
        }

        // Pads the table data to a multiple of 4, worked out from tableDataSize rather than from
        // the running total.
        totalSize += (4 - (tableDataSize % 4)) % 4;

        // Out-of-line data for non-scalar fields follows the table in index order, with the total
        // rounded up to 4 after each field.
        for (int i = 0; i < fieldCount; i++)
        {
            if (i >= _fieldCount) continue;
            ref var field = ref _fields[i];
            if (field.Kind == FieldKind.None) continue;
            if (field.Kind == FieldKind.Scalar) continue;

            totalSize += GetFieldDataSize(ref field);
            totalSize = (totalSize + 3) & ~3;
        }
        return totalSize;
    }

    public RpcBuffer Finish(int fieldCount)
    {
        // The shared empty table is marked unpooled, so disposing the RpcBuffer does not put it
        // into the pool.
        if (fieldCount == 0) return new RpcBuffer(EmptyResult, EmptyResult.Length, isPooled: false);
        int totalSize = CalculateSize(fieldCount);
        // The pool may hand back a larger array; the RpcBuffer exposes only the bytes FinishTo
        // wrote and returns the array to the shared pool on Dispose.
        byte[] buffer = ArrayPool<byte>.Shared.Rent(totalSize);
        int written = FinishTo(buffer.AsSpan(0, totalSize), fieldCount);
        return new RpcBuffer(buffer, written, isPooled: true);
    }

    private int GetFieldDataSize(ref FieldValue field)
    {
        switch (field.Kind)
        {
            case FieldKind.String:
                int strBytes = Encoding.UTF8.GetByteCount(field.StringValue!);
                // Length prefix, UTF-8 bytes and a zero terminator: "abc" takes 4 + 3 + 1 = 8
                // bytes.
                return 4 + strBytes + 1;
            case FieldKind.Table:
                // The nested table was already finished in WriteTable, so its bytes are copied
                // unchanged.
                return field.Data.Length;
            case FieldKind.ByteVector:
                return 4 + field.Data.Length;
            case FieldKind.ScalarVector:
                return 4 + field.Data.Length;
            case FieldKind.StringVector:
                var sv = field.StringVector!;
                // A count prefix plus one 4-byte offset per string; each string then adds its
                // prefix, bytes and terminator with no padding between strings, and a null entry
                // counts as empty.
                int size = 4 + (sv.Count * 4);
                for (int i = 0; i < sv.Count; i++)
                {
                    string s = sv[i];
                    size += 4 + (s != null ? Encoding.UTF8.GetByteCount(s) : 0) + 1;
                }
                return size;
            case FieldKind.TableVector:
                // Count, offset slots and the whole element buffer, including the padding added
                // between elements.
                return 4 + (field.TableVectorLengths.Length * 4) + field.TableVectorBuffer.Length;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Writes one field's out-of-line bytes at pos and moves pos past them.
    /// </summary>
    private void WriteFieldDataTo(ref FieldValue field, Span<byte> target, ref int pos)
    {
        switch (field.Kind)
        {
            case FieldKind.String:
                int byteCount = Encoding.UTF8.GetByteCount(field.StringValue!);
                BinaryPrimitives.WriteUInt32LittleEndian(target.Slice(pos), (uint)byteCount);
                pos += 4;
                Encoding.UTF8.GetBytes(field.StringValue.AsSpan(), target.Slice(pos, byteCount));
                pos += byteCount;
                target[pos++] = 0;
                break;
            case FieldKind.Table:
                field.Data.AsSpan().CopyTo(target.Slice(pos));
                pos += field.Data.Length;
                break;
            case FieldKind.ByteVector:
                int vecLen = field.Data.Length;
                BinaryPrimitives.WriteUInt32LittleEndian(target.Slice(pos), (uint)vecLen);
                pos += 4;
                field.Data.AsSpan().CopyTo(target.Slice(pos));
                pos += vecLen;
                break;
            case FieldKind.ScalarVector:
                int dataLen = field.Data.Length;
                // The element count is the byte length divided by the width recorded in
                // WriteScalarVector.
                int count = dataLen / field.ScalarSize;
                BinaryPrimitives.WriteUInt32LittleEndian(target.Slice(pos), (uint)count);
                pos += 4;
                field.Data.AsSpan().CopyTo(target.Slice(pos));
                pos += dataLen;
                break;
            case FieldKind.StringVector:
                var sv = field.StringVector!;
                int svCount = sv.Count;
                BinaryPrimitives.WriteUInt32LittleEndian(target.Slice(pos), (uint)svCount);
                pos += 4;
                int svOffsetTablePos = pos;
                pos += svCount * 4;
                for (int i = 0; i < svCount; i++)
                {
                    string s = sv[i];
                    // Each offset runs from its own slot to the string's length prefix. From pos 0
                    // with "ab" and "c": the count is at 0, the slots at 4 and 8, the first string
                    // at 12 gets 12 - 4 = 8 and ends at 19, and the second gets 19 - 8 = 11.
                    int offsetValue = pos - (svOffsetTablePos + (i * 4));
                    BinaryPrimitives.WriteInt32LittleEndian(target.Slice(svOffsetTablePos + (i * 4)), offsetValue);
                    int strByteCount = s != null ? Encoding.UTF8.GetByteCount(s) : 0;
                    BinaryPrimitives.WriteUInt32LittleEndian(target.Slice(pos), (uint)strByteCount);
                    pos += 4;
                    // For an empty or null string only the zero length and the terminator are
                    // written.
                    if (strByteCount > 0)
                    {
                        Encoding.UTF8.GetBytes(s.AsSpan(), target.Slice(pos, strByteCount));
                        pos += strByteCount;
                    }
                    target[pos++] = 0;
                }
                break;
            case FieldKind.TableVector:
                int tvCount = field.TableVectorOffsets.Length;
                BinaryPrimitives.WriteUInt32LittleEndian(target.Slice(pos), (uint)tvCount);
                pos += 4;
                int tvOffsetTablePos = pos;
                pos += tvCount * 4;
                for (int i = 0; i < tvCount; i++)
                {
                    int tOffset = field.TableVectorOffsets[i];
                    int tLength = field.TableVectorLengths[i];
                    // Offsets are relative to their slots, as for string vectors; each element is
                    // copied at its unpadded length, so elements follow one another without the
                    // gaps kept in TableVectorBuffer.
                    int offsetValue = pos - (tvOffsetTablePos + (i * 4));
                    BinaryPrimitives.WriteInt32LittleEndian(target.Slice(tvOffsetTablePos + (i * 4)), offsetValue);
                    field.TableVectorBuffer.AsSpan(tOffset, tLength).CopyTo(target.Slice(pos));
                    pos += tLength;
                }
                break;
        }
    }
}
