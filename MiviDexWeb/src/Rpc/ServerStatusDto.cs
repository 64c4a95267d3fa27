using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// The sync-server connection as the "server" service reports it: connection, saved room and
/// server settings, in ten slots (the order of the generated client's decoder).
/// </summary>
public class ServerStatusDto : IRpcSerializable<ServerStatusDto>
{
    public bool Connected { get; set; }
    public string ServerUrl { get; set; } = "";
    public bool SyncEnabled { get; set; }
    public string? CurrentRoomName { get; set; }
    public string? LastRoomName { get; set; }
    public string? LastRoomPassword { get; set; }
    public string? LastServerUrl { get; set; }
    public bool AutoConnect { get; set; }
    public string DefaultServerUrl { get; set; } = "";
    public string? MemberDisplayName { get; set; }

    private sealed class ServerStatusDto__Serializer : IRpcSerializer<ServerStatusDto>
    {
        public RpcBuffer Serialize(ServerStatusDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Ten slots, one for each property.
            return writer.Finish(10);
        }

        public void WriteFields(FlatBufferWriter writer, ServerStatusDto value)
        {
            // The client decodes by these indices, so renumbering or reordering the slots breaks
            // it.
            writer.WriteBool(0, value.Connected);
            writer.WriteString(1, value.ServerUrl);
            writer.WriteBool(2, value.SyncEnabled);
            writer.WriteString(3, value.CurrentRoomName);
            writer.WriteString(4, value.LastRoomName);
            writer.WriteString(5, value.LastRoomPassword);
            writer.WriteString(6, value.LastServerUrl);
            writer.WriteBool(7, value.AutoConnect);
            writer.WriteString(8, value.DefaultServerUrl);
            writer.WriteString(9, value.MemberDisplayName);
        }

        public ServerStatusDto Deserialize(FlatBufferReader reader)
        {
            // Only ServerUrl and DefaultServerUrl fall back to "". The room names, password, last
            // URL and display name stay null when absent, so null there means unset.
            return new ServerStatusDto
            {
                Connected = reader.ReadBool(0),
                ServerUrl = reader.ReadString(1) ?? "",
                SyncEnabled = reader.ReadBool(2),
                CurrentRoomName = reader.ReadString(3),
                LastRoomName = reader.ReadString(4),
                LastRoomPassword = reader.ReadString(5),
                LastServerUrl = reader.ReadString(6),
                AutoConnect = reader.ReadBool(7),
                DefaultServerUrl = reader.ReadString(8) ?? "",
                MemberDisplayName = reader.ReadString(9)
            };
        }
    }

    public static IRpcSerializer<ServerStatusDto> Serializer { get; } = new ServerStatusDto__Serializer();
}
