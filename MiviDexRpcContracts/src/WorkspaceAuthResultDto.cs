using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>Answer of workspace.authenticate: who the token belongs to and until when it holds.</summary>
public class WorkspaceAuthResultDto : IRpcSerializable<WorkspaceAuthResultDto>
{
    public static IRpcSerializer<WorkspaceAuthResultDto> Serializer { get; } = new DtoSerializer();

    public bool Success { get; set; }
    public string UserId { get; set; } = "";
    /// <summary>
    /// ExpiresAtUnix is written as a signed 64-bit value through WriteLong.
    /// </summary>
    public long ExpiresAtUnix { get; set; }
    public bool HasHostedDataFeature { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<WorkspaceAuthResultDto>
    {
        public RpcBuffer Serialize(WorkspaceAuthResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Four slots are filled, 0 to 3. This count has to follow WriteFields.
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, WorkspaceAuthResultDto value)
        {
            writer.WriteBool(0, value.Success);
            writer.WriteString(1, value.UserId);
            writer.WriteLong(2, value.ExpiresAtUnix);
            writer.WriteBool(3, value.HasHostedDataFeature);
        }

        /// <summary>
        /// Only UserId gets an empty-string fallback. The bool and long slots take what ReadBool
        /// and ReadLong return.
        /// </summary>
        public WorkspaceAuthResultDto Deserialize(FlatBufferReader reader) => new()
        {
            Success = reader.ReadBool(0),
            UserId = reader.ReadString(1) ?? "",
            ExpiresAtUnix = reader.ReadLong(2),
            HasHostedDataFeature = reader.ReadBool(3),
        };
    }
}
