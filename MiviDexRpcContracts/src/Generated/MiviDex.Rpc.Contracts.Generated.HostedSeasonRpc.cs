/*
 * Defines the argument envelopes for listing, creating, updating, deleting and activating hosted
 * seasons, each with a nested serializer that writes to a FlatBufferWriter and reads from a
 * FlatBufferReader. The list envelope carries just a workspace id string. The other four carry one
 * command DTO in slot 0, which is encoded and decoded by that DTO's own serializer. Serialize
 * always starts a new writer, fills it through WriteFields and finishes it with 1. Deserialize
 * rebuilds the envelope from that same slot.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    /// <summary>
    /// Holds only the workspace id, written with WriteString in slot 0 rather than as a nested
    /// table.
    /// </summary>
    public sealed class ListSeasons_Args : IRpcSerializable<ListSeasons_Args>
    {
        public string WorkspaceId { get; set; }

        public static IRpcSerializer<ListSeasons_Args> Serializer { get; } = new ListSeasons_Args__Serializer();

        private sealed class ListSeasons_Args__Serializer : IRpcSerializer<ListSeasons_Args>
        {
            /// <summary>
            /// Each call uses its own writer, so two concurrent calls do not share buffer state.
            /// </summary>
            public RpcBuffer Serialize(ListSeasons_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            /// <summary>
            /// Writes the id unchanged, with no check for null or empty values.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, ListSeasons_Args value)
            {
                writer.WriteString(0, value.WorkspaceId);
            }
            /// <summary>
            /// Reads slot 0 only. If WriteFields moved the id to another slot, this would no longer
            /// find it.
            /// </summary>
            public ListSeasons_Args Deserialize(FlatBufferReader reader) => new ListSeasons_Args { WorkspaceId = reader.ReadString(0) };
        }
    }

    /// <summary>
    /// Create and update both carry HostedSeasonCommandDto. The envelopes differ only in their type
    /// name.
    /// </summary>
    public sealed class CreateSeason_Args : IRpcSerializable<CreateSeason_Args>
    {
        public HostedSeasonCommandDto Command { get; set; }

        public static IRpcSerializer<CreateSeason_Args> Serializer { get; } = new CreateSeason_Args__Serializer();

        private sealed class CreateSeason_Args__Serializer : IRpcSerializer<CreateSeason_Args>
        {
            public RpcBuffer Serialize(CreateSeason_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, CreateSeason_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedSeasonCommandDto.Serializer.WriteFields(w, v));
            }
            public CreateSeason_Args Deserialize(FlatBufferReader reader) => new CreateSeason_Args { Command = reader.ReadTable(0, r => HostedSeasonCommandDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Same payload and layout as CreateSeason_Args. Only the caller's choice of envelope tells an
    /// update from a create.
    /// </summary>
    public sealed class UpdateSeason_Args : IRpcSerializable<UpdateSeason_Args>
    {
        public HostedSeasonCommandDto Command { get; set; }

        public static IRpcSerializer<UpdateSeason_Args> Serializer { get; } = new UpdateSeason_Args__Serializer();

        private sealed class UpdateSeason_Args__Serializer : IRpcSerializer<UpdateSeason_Args>
        {
            public RpcBuffer Serialize(UpdateSeason_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, UpdateSeason_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedSeasonCommandDto.Serializer.WriteFields(w, v));
            }
            public UpdateSeason_Args Deserialize(FlatBufferReader reader) => new UpdateSeason_Args { Command = reader.ReadTable(0, r => HostedSeasonCommandDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Deletion uses its own HostedSeasonDeleteArgsDto rather than the full season command.
    /// </summary>
    public sealed class DeleteSeason_Args : IRpcSerializable<DeleteSeason_Args>
    {
        public HostedSeasonDeleteArgsDto Command { get; set; }

        public static IRpcSerializer<DeleteSeason_Args> Serializer { get; } = new DeleteSeason_Args__Serializer();

        private sealed class DeleteSeason_Args__Serializer : IRpcSerializer<DeleteSeason_Args>
        {
            public RpcBuffer Serialize(DeleteSeason_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, DeleteSeason_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedSeasonDeleteArgsDto.Serializer.WriteFields(w, v));
            }
            public DeleteSeason_Args Deserialize(FlatBufferReader reader) => new DeleteSeason_Args { Command = reader.ReadTable(0, r => HostedSeasonDeleteArgsDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Carries a HostedSeasonActivateDto in slot 0, handled in the same way as the other command
    /// envelopes.
    /// </summary>
    public sealed class SetSeasonActive_Args : IRpcSerializable<SetSeasonActive_Args>
    {
        public HostedSeasonActivateDto Command { get; set; }

        public static IRpcSerializer<SetSeasonActive_Args> Serializer { get; } = new SetSeasonActive_Args__Serializer();

        private sealed class SetSeasonActive_Args__Serializer : IRpcSerializer<SetSeasonActive_Args>
        {
            public RpcBuffer Serialize(SetSeasonActive_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            /// <summary>
            /// Hands the nested writer to HostedSeasonActivateDto's serializer, so that DTO decides
            /// its own field layout inside slot 0.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, SetSeasonActive_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedSeasonActivateDto.Serializer.WriteFields(w, v));
            }
            public SetSeasonActive_Args Deserialize(FlatBufferReader reader) => new SetSeasonActive_Args { Command = reader.ReadTable(0, r => HostedSeasonActivateDto.Serializer.Deserialize(r)) };
        }
    }
}
