/*
 * Defines the argument classes for four workspace.* RPC methods. Each carries one value that its
 * serializer writes to slot 0 and reads back from slot 0, with Finish given 1 to match that single
 * slot. Three of the values are strings that name or identify a hosted workspace. The fourth is a
 * 64-bit match id.
 */
#nullable disable
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// Args for workspace.activate_hosted_workspace
    /// </summary>
    public sealed class ActivateHostedWorkspace_Args : IRpcSerializable<ActivateHostedWorkspace_Args>
    {
        /// <summary>
        /// Slot 0 string; DeleteHostedWorkspace_Args has the same layout, but the two are separate
        /// types, so one cannot be cast to the other.
        /// </summary>
        public string WorkspaceId { get; set; }

        public ActivateHostedWorkspace_Args() { }

        /// <summary>
        /// One stateless serializer object shared by every caller.
        /// </summary>
        public static IRpcSerializer<ActivateHostedWorkspace_Args> Serializer { get; } = new ActivateHostedWorkspace_Args_Serializer();

        private sealed class ActivateHostedWorkspace_Args_Serializer : IRpcSerializer<ActivateHostedWorkspace_Args>
        {
            public RpcBuffer Serialize(ActivateHostedWorkspace_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // 1 matches the single slot written by WriteFields.
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, ActivateHostedWorkspace_Args value)
            {
                writer.WriteString(0, value.WorkspaceId);
            }

            public ActivateHostedWorkspace_Args Deserialize(FlatBufferReader reader)
            {
                var result = new ActivateHostedWorkspace_Args();
                // Reads slot 0, the index WriteFields writes.
                result.WorkspaceId = reader.ReadString(0);
                return result;
            }
        }
    }

    /// <summary>
    /// Args for workspace.set_hosted_focused_match
    /// </summary>
    public sealed class SetHostedFocusedMatch_Args : IRpcSerializable<SetHostedFocusedMatch_Args>
    {
        /// <summary>
        /// Held as a signed 64-bit long and moved with WriteLong and ReadLong. This is unlike the
        /// uint SeriesId used by companion.swap_sides.
        /// </summary>
        public long MatchId { get; set; }

        public SetHostedFocusedMatch_Args() { }

        public static IRpcSerializer<SetHostedFocusedMatch_Args> Serializer { get; } = new SetHostedFocusedMatch_Args_Serializer();

        private sealed class SetHostedFocusedMatch_Args_Serializer : IRpcSerializer<SetHostedFocusedMatch_Args>
        {
            public RpcBuffer Serialize(SetHostedFocusedMatch_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetHostedFocusedMatch_Args value)
            {
                // The slot index here and in Deserialize must stay the same.
                writer.WriteLong(0, value.MatchId);
            }

            public SetHostedFocusedMatch_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetHostedFocusedMatch_Args();
                result.MatchId = reader.ReadLong(0);
                return result;
            }
        }
    }

    /// <summary>
    /// Args for workspace.create_hosted_workspace
    /// </summary>
    public sealed class CreateHostedWorkspace_Args : IRpcSerializable<CreateHostedWorkspace_Args>
    {
        /// <summary>
        /// Slot 0 string giving the name for the new workspace.
        /// </summary>
        public string Name { get; set; }

        public CreateHostedWorkspace_Args() { }

        public static IRpcSerializer<CreateHostedWorkspace_Args> Serializer { get; } = new CreateHostedWorkspace_Args_Serializer();

        private sealed class CreateHostedWorkspace_Args_Serializer : IRpcSerializer<CreateHostedWorkspace_Args>
        {
            public RpcBuffer Serialize(CreateHostedWorkspace_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // 1 matches the one slot written below.
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, CreateHostedWorkspace_Args value)
            {
                writer.WriteString(0, value.Name);
            }

            public CreateHostedWorkspace_Args Deserialize(FlatBufferReader reader)
            {
                var result = new CreateHostedWorkspace_Args();
                result.Name = reader.ReadString(0);
                return result;
            }
        }
    }

    /// <summary>
    /// Args for workspace.delete_hosted_workspace
    /// </summary>
    public sealed class DeleteHostedWorkspace_Args : IRpcSerializable<DeleteHostedWorkspace_Args>
    {
        /// <summary>
        /// Slot 0 string identifying the workspace to delete.
        /// </summary>
        public string WorkspaceId { get; set; }

        public DeleteHostedWorkspace_Args() { }

        public static IRpcSerializer<DeleteHostedWorkspace_Args> Serializer { get; } = new DeleteHostedWorkspace_Args_Serializer();

        private sealed class DeleteHostedWorkspace_Args_Serializer : IRpcSerializer<DeleteHostedWorkspace_Args>
        {
            public RpcBuffer Serialize(DeleteHostedWorkspace_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, DeleteHostedWorkspace_Args value)
            {
                // Slot 0 must match the index Deserialize reads.
                writer.WriteString(0, value.WorkspaceId);
            }

            public DeleteHostedWorkspace_Args Deserialize(FlatBufferReader reader)
            {
                var result = new DeleteHostedWorkspace_Args();
                result.WorkspaceId = reader.ReadString(0);
                return result;
            }
        }
    }
}
