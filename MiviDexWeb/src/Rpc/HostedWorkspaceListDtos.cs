/*
 * Defines the wire form of a hosted workspace list: a result table with availability, entitlement,
 * an error text, the focused workspace Id and a vector of per-workspace summary tables. Each type
 * exposes a static serializer. The list serializer nests summaries by handing each element to the
 * summary serializer's WriteFields and Deserialize, so the two layouts must change together.
 */
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class HostedWorkspaceSummaryDto : IRpcSerializable<HostedWorkspaceSummaryDto>
{
    public string WorkspaceId { get; set; } = "";
    public string Name { get; set; } = "";
    public string Slug { get; set; } = "";
    public string Role { get; set; } = "";
    public bool IsFocused { get; set; }

    /// <summary>
    /// Shared instance that HostedWorkspaceListResultDto also uses to write and read each summary
    /// inside its vector.
    /// </summary>
    public static IRpcSerializer<HostedWorkspaceSummaryDto> Serializer { get; } =
        new HostedWorkspaceSummaryDtoSerializer();

    private sealed class HostedWorkspaceSummaryDtoSerializer : IRpcSerializer<HostedWorkspaceSummaryDto>
    {
        public RpcBuffer Serialize(HostedWorkspaceSummaryDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(5);
        }

        /// <summary>
        /// Writes into the writer it is given instead of finishing a buffer, which lets it be
        /// reused for nested summary tables.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, HostedWorkspaceSummaryDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.Name);
            writer.WriteString(2, value.Slug);
            writer.WriteString(3, value.Role);
            writer.WriteBool(4, value.IsFocused);
        }

        /// <summary>
        /// Slots 0 to 4 must match WriteFields one for one, or fields would be read into the wrong
        /// properties.
        /// </summary>
        public HostedWorkspaceSummaryDto Deserialize(FlatBufferReader reader)
        {
            return new HostedWorkspaceSummaryDto
            {
                WorkspaceId = reader.ReadString(0),
                Name = reader.ReadString(1),
                Slug = reader.ReadString(2),
                Role = reader.ReadString(3),
                IsFocused = reader.ReadBool(4),
            };
        }
    }
}

public class HostedWorkspaceListResultDto : IRpcSerializable<HostedWorkspaceListResultDto>
{
    public bool Available { get; set; }
    public bool Entitled { get; set; }
    public string Error { get; set; } = "";
    public IList<HostedWorkspaceSummaryDto> Workspaces { get; set; } = new List<HostedWorkspaceSummaryDto>();
    public string FocusedWorkspaceId { get; set; } = "";

    public static IRpcSerializer<HostedWorkspaceListResultDto> Serializer { get; } =
        new HostedWorkspaceListResultDtoSerializer();

    private sealed class HostedWorkspaceListResultDtoSerializer : IRpcSerializer<HostedWorkspaceListResultDto>
    {
        public RpcBuffer Serialize(HostedWorkspaceListResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(5);
        }

        public void WriteFields(FlatBufferWriter writer, HostedWorkspaceListResultDto value)
        {
            writer.WriteBool(0, value.Available);
            writer.WriteBool(1, value.Entitled);
            writer.WriteString(2, value.Error);
            // Each workspace is written as its own table in slot 3 through the summary
            // serializer's WriteFields.
            writer.WriteTableVector(3, value.Workspaces, HostedWorkspaceSummaryDto.Serializer.WriteFields);
            writer.WriteString(4, value.FocusedWorkspaceId);
        }

        public HostedWorkspaceListResultDto Deserialize(FlatBufferReader reader)
        {
            // A missing workspaces vector becomes an empty list instead of null, so callers can
            // iterate without a null check.
            return new HostedWorkspaceListResultDto
            {
                Available = reader.ReadBool(0),
                Entitled = reader.ReadBool(1),
                Error = reader.ReadString(2),
                Workspaces = reader.ReadTableVector(3, HostedWorkspaceSummaryDto.Serializer.Deserialize)
                    ?? new List<HostedWorkspaceSummaryDto>(),
                FocusedWorkspaceId = reader.ReadString(4),
            };
        }
    }
}
