using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Binary serializer of <see cref="CasterRemoteVisibilityDto"/>; the slots follow the TypeScript
/// client's decodeCasterRemoteVisibilityDto.
/// </summary>
public partial class CasterRemoteVisibilityDto
{
    public static IRpcSerializer<CasterRemoteVisibilityDto> Serializer { get; } = new CasterRemoteVisibilityDto__Serializer();

    private sealed class CasterRemoteVisibilityDto__Serializer : IRpcSerializer<CasterRemoteVisibilityDto>
    {
        public RpcBuffer Serialize(CasterRemoteVisibilityDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Four slots, 0 to 3, one per flag.
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, CasterRemoteVisibilityDto value)
        {
            // Slot order must match decodeCasterRemoteVisibilityDto.
            writer.WriteBool(0, value.ShowRoster);
            writer.WriteBool(1, value.ShowEventFeed);
            writer.WriteBool(2, value.ShowTeamfightTools);
            writer.WriteBool(3, value.ShowPostgame);
        }

        /// <summary>
        /// A flag that is absent reads as false.
        /// </summary>
        public CasterRemoteVisibilityDto Deserialize(FlatBufferReader reader) => new()
        {
            ShowRoster = reader.ReadBool(0),
            ShowEventFeed = reader.ReadBool(1),
            ShowTeamfightTools = reader.ReadBool(2),
            ShowPostgame = reader.ReadBool(3),
        };
    }
}
