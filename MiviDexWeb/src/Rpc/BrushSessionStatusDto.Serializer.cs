using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Binary serializer of <see cref="BrushSessionStatusDto"/>; the slots follow the TypeScript
/// client's decodeBrushSessionStatusDto, so both sides read the same layout.
/// </summary>
public partial class BrushSessionStatusDto
{
    public static IRpcSerializer<BrushSessionStatusDto> Serializer { get; } = new BrushSessionStatusDto__Serializer();

    private sealed class BrushSessionStatusDto__Serializer : IRpcSerializer<BrushSessionStatusDto>
    {
        public RpcBuffer Serialize(BrushSessionStatusDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Eight slots, 0 to 7. A new field takes index 8 and raises this count, here and in
            // the client's decoder.
            return writer.Finish(8);
        }

        public void WriteFields(FlatBufferWriter writer, BrushSessionStatusDto value)
        {
            // Slot order must match decodeBrushSessionStatusDto.
            writer.WriteBool(0, value.Active);
            writer.WriteBool(1, value.Entitled);
            writer.WriteString(2, value.RoomName);
            writer.WriteString(3, value.InviteUrl);
            writer.WriteString(4, value.InviteUrlWithPassword);
            writer.WriteString(5, value.Password);
            writer.WriteString(6, value.Error);
            writer.WriteBool(7, value.AutoStart);
        }

        /// <summary>
        /// Absent strings read as empty and absent bools as false.
        /// </summary>
        public BrushSessionStatusDto Deserialize(FlatBufferReader reader) => new()
        {
            Active = reader.ReadBool(0),
            Entitled = reader.ReadBool(1),
            RoomName = reader.ReadString(2) ?? "",
            InviteUrl = reader.ReadString(3) ?? "",
            InviteUrlWithPassword = reader.ReadString(4) ?? "",
            Password = reader.ReadString(5) ?? "",
            Error = reader.ReadString(6) ?? "",
            AutoStart = reader.ReadBool(7),
        };
    }
}
