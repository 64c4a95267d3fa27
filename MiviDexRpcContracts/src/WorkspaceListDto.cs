using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>The workspaces the caller belongs to, as workspace.list returns them.</summary>
public class WorkspaceListDto : IRpcSerializable<WorkspaceListDto>
{
    public static IRpcSerializer<WorkspaceListDto> Serializer { get; } = new DtoSerializer();

    public IList<WorkspaceDto> Workspaces { get; set; } = new List<WorkspaceDto>();

    private sealed class DtoSerializer : IRpcSerializer<WorkspaceListDto>
    {
        public RpcBuffer Serialize(WorkspaceListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // One slot is filled, holding the workspaces vector.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, WorkspaceListDto value)
        {
            // Each workspace is nested through WorkspaceDto's WriteFields, not finished as a
            // separate buffer.
            writer.WriteTableVector(0, value.Workspaces, (w, v) => WorkspaceDto.Serializer.WriteFields(w, v));
        }

        public WorkspaceListDto Deserialize(FlatBufferReader reader) => new()
        {
            Workspaces = reader.ReadTableVector(0, r => WorkspaceDto.Serializer.Deserialize(r)) ?? new List<WorkspaceDto>(),
        };
    }
}
