using System.Buffers.Binary;

namespace MiviDex.Rpc;

public partial class FlatBufferWriter
{
    /// <summary>
    /// Writes the table into <paramref name="target"/>, which must hold at least
    /// <see cref="CalculateSize"/> bytes, in the layout CalculateSize measures and FlatBufferReader
    /// reads: the root offset (absolute position of the table), the vtable, the table with its
    /// soffset back to the vtable and the inline fields, then each out-of-line block, every block
    /// followed by padding to a multiple of 4. Returns the number of bytes written.
    /// </summary>
    internal int FinishTo(Span<byte> target, int fieldCount)
    {
        int vtableStart = 4;
        int vtableSize = 4 + (fieldCount * 2);
        int tableStart = vtableStart + vtableSize;

        // Inline layout first: each present field gets its offset from the table start, padded to
        // its own size, exactly as CalculateSize counts it.
        Span<int> inlineOffsets = fieldCount <= 64 ? stackalloc int[fieldCount] : new int[fieldCount];
        int tableDataSize = 4;
        for (int i = 0; i < fieldCount; i++)
        {
            inlineOffsets[i] = 0;
            if (i >= _fieldCount) continue;
            ref var field = ref _fields[i];
            if (field.Kind == FieldKind.None) continue;

            int size = field.Kind == FieldKind.Scalar ? field.ScalarSize : 4;
            int pad = (size - (tableDataSize % size)) % size;
            tableDataSize += pad;
            inlineOffsets[i] = tableDataSize;
            tableDataSize += size;
        }

        int paddedTableSize = tableDataSize + ((4 - (tableDataSize % 4)) % 4);
        target.Slice(0, tableStart + paddedTableSize).Clear();

        BinaryPrimitives.WriteInt32LittleEndian(target, tableStart);
        BinaryPrimitives.WriteUInt16LittleEndian(target.Slice(vtableStart), (ushort)vtableSize);
        BinaryPrimitives.WriteUInt16LittleEndian(target.Slice(vtableStart + 2), (ushort)tableDataSize);
        for (int i = 0; i < fieldCount; i++)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(target.Slice(vtableStart + 4 + (i * 2)), (ushort)inlineOffsets[i]);
        }

        BinaryPrimitives.WriteInt32LittleEndian(target.Slice(tableStart), tableStart - vtableStart);

        int pos = tableStart + paddedTableSize;
        for (int i = 0; i < fieldCount; i++)
        {
            if (inlineOffsets[i] == 0) continue;
            ref var field = ref _fields[i];
            int fieldPos = tableStart + inlineOffsets[i];

            if (field.Kind == FieldKind.Scalar)
            {
                Span<byte> slot = target.Slice(fieldPos, field.ScalarSize);
                switch (field.ScalarSize)
                {
                    case 1: slot[0] = (byte)field.InlineScalar; break;
                    case 2: BinaryPrimitives.WriteUInt16LittleEndian(slot, (ushort)field.InlineScalar); break;
                    case 4: BinaryPrimitives.WriteUInt32LittleEndian(slot, (uint)field.InlineScalar); break;
                    default: BinaryPrimitives.WriteUInt64LittleEndian(slot, field.InlineScalar); break;
                }
                continue;
            }

            // Out-of-line data is reached through an offset relative to the field's own slot.
            BinaryPrimitives.WriteInt32LittleEndian(target.Slice(fieldPos), pos - fieldPos);
            WriteFieldDataTo(ref field, target, ref pos);
            int aligned = (pos + 3) & ~3;
            target.Slice(pos, aligned - pos).Clear();
            pos = aligned;
        }

        return pos;
    }
}
