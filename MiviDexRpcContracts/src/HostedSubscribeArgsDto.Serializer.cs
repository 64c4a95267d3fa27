using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="HostedSubscribeArgsDto"/>; the slots follow the TypeScript client's
/// buildHostedSubscribeArgsDto_Args, so both sides read the same layout.
/// </summary>
public partial class HostedSubscribeArgsDto : IRpcSerializable<HostedSubscribeArgsDto>
{
    public static IRpcSerializer<HostedSubscribeArgsDto> Serializer { get; } = new HostedSubscribeArgsDto__Serializer();

    private sealed class HostedSubscribeArgsDto__Serializer : IRpcSerializer<HostedSubscribeArgsDto>
    {
        public RpcBuffer Serialize(HostedSubscribeArgsDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Two slots are filled. This count has to stay equal to the fields in WriteFields.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, HostedSubscribeArgsDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            // SinceSeq is a long, the same width as HostedChangeDto.Seq, so a Seq taken from a
            // change can be passed back unchanged.
            writer.WriteLong(1, value.SinceSeq);
        }

        public HostedSubscribeArgsDto Deserialize(FlatBufferReader reader) => new()
        {
                WorkspaceId = reader.ReadString(0),
                SinceSeq = reader.ReadLong(1),
        };
    }
}
