using MiviDex.Rpc;

namespace MiviDex.Web.Dtos;

/// <summary>
/// Binary serializer of <see cref="DrawingAnchorTargetDto"/>; the slots follow the TypeScript
/// client's buildDrawingAnchorTargetDto_Args, so both sides read the same layout.
/// </summary>
public partial class DrawingAnchorTargetDto
{
    /// <summary>
    /// This is one shared instance, also used by DrawingPropertiesDto to nest anchor targets.
    /// </summary>
    public static IRpcSerializer<DrawingAnchorTargetDto> Serializer { get; } = new DrawingAnchorTargetDto__Serializer();

    private sealed class DrawingAnchorTargetDto__Serializer : IRpcSerializer<DrawingAnchorTargetDto>
    {
        public RpcBuffer Serialize(DrawingAnchorTargetDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The argument equals the number of slots written below (0 to 7). A new field means
            // raising it and matching the client.
            return writer.Finish(8);
        }

        /// <summary>
        /// This is kept apart from Serialize so a parent table can write this one inline in its own
        /// buffer.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, DrawingAnchorTargetDto value)
        {
            writer.WriteUInt(0, value.NetworkId);
            writer.WriteInt(1, value.Team);
            writer.WriteInt(2, value.Slot);
            writer.WriteString(3, value.DisplayName);
            writer.WriteString(4, value.ChampionName);
            writer.WriteString(5, value.ChampionImageUrl);
            writer.WriteString(6, value.ChampionAlias);
            writer.WriteBool(7, value.IsAlive);
        }

        /// <summary>
        /// Absent strings come back as empty strings, never null. Absent numbers and flags keep
        /// their type defaults.
        /// </summary>
        public DrawingAnchorTargetDto Deserialize(FlatBufferReader reader) => new()
        {
            NetworkId = reader.ReadUInt(0),
            Team = reader.ReadInt(1),
            Slot = reader.ReadInt(2),
            DisplayName = reader.ReadString(3) ?? string.Empty,
            ChampionName = reader.ReadString(4) ?? string.Empty,
            ChampionImageUrl = reader.ReadString(5) ?? string.Empty,
            ChampionAlias = reader.ReadString(6) ?? string.Empty,
            IsAlive = reader.ReadBool(7),
        };
    }
}
