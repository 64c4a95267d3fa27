using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class GetScene_Args : IRpcSerializable<GetScene_Args>
{
    public string SceneName { get; set; }

    public static IRpcSerializer<GetScene_Args> Serializer { get; } = new GetScene_Args_Serializer();

    private sealed class GetScene_Args_Serializer : IRpcSerializer<GetScene_Args>
    {
        public RpcBuffer Serialize(GetScene_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, GetScene_Args value)
        {
            writer.WriteString(0, value.SceneName);
        }

        public GetScene_Args Deserialize(FlatBufferReader reader) => new()
        {
            SceneName = reader.ReadString(0),
        };
    }
}

public sealed class CreateScene_Args : IRpcSerializable<CreateScene_Args>
{
    public string Name { get; set; }

    public static IRpcSerializer<CreateScene_Args> Serializer { get; } = new CreateScene_Args_Serializer();

    private sealed class CreateScene_Args_Serializer : IRpcSerializer<CreateScene_Args>
    {
        public RpcBuffer Serialize(CreateScene_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, CreateScene_Args value)
        {
            writer.WriteString(0, value.Name);
        }

        public CreateScene_Args Deserialize(FlatBufferReader reader) => new()
        {
            Name = reader.ReadString(0),
        };
    }
}

public sealed class DeleteScene_Args : IRpcSerializable<DeleteScene_Args>
{
    public string SceneName { get; set; }
    public bool DeleteFiles { get; set; }

    public static IRpcSerializer<DeleteScene_Args> Serializer { get; } = new DeleteScene_Args_Serializer();

    private sealed class DeleteScene_Args_Serializer : IRpcSerializer<DeleteScene_Args>
    {
        public RpcBuffer Serialize(DeleteScene_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, DeleteScene_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteBool(1, value.DeleteFiles);
        }

        public DeleteScene_Args Deserialize(FlatBufferReader reader) => new()
        {
            SceneName = reader.ReadString(0),
            DeleteFiles = reader.ReadBool(1),
        };
    }
}

public sealed class ActivateScene_Args : IRpcSerializable<ActivateScene_Args>
{
    public string SceneName { get; set; }

    public static IRpcSerializer<ActivateScene_Args> Serializer { get; } = new ActivateScene_Args_Serializer();

    private sealed class ActivateScene_Args_Serializer : IRpcSerializer<ActivateScene_Args>
    {
        public RpcBuffer Serialize(ActivateScene_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ActivateScene_Args value)
        {
            writer.WriteString(0, value.SceneName);
        }

        public ActivateScene_Args Deserialize(FlatBufferReader reader) => new()
        {
            SceneName = reader.ReadString(0),
        };
    }
}

public sealed class DeactivateScene_Args : IRpcSerializable<DeactivateScene_Args>
{
    public string SceneName { get; set; }

    public static IRpcSerializer<DeactivateScene_Args> Serializer { get; } = new DeactivateScene_Args_Serializer();

    private sealed class DeactivateScene_Args_Serializer : IRpcSerializer<DeactivateScene_Args>
    {
        public RpcBuffer Serialize(DeactivateScene_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, DeactivateScene_Args value)
        {
            writer.WriteString(0, value.SceneName);
        }

        public DeactivateScene_Args Deserialize(FlatBufferReader reader) => new()
        {
            SceneName = reader.ReadString(0),
        };
    }
}

public sealed class SetEditMode_Args : IRpcSerializable<SetEditMode_Args>
{
    public string SceneName { get; set; }
    public bool Enabled { get; set; }

    public static IRpcSerializer<SetEditMode_Args> Serializer { get; } = new SetEditMode_Args_Serializer();

    private sealed class SetEditMode_Args_Serializer : IRpcSerializer<SetEditMode_Args>
    {
        public RpcBuffer Serialize(SetEditMode_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, SetEditMode_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteBool(1, value.Enabled);
        }

        public SetEditMode_Args Deserialize(FlatBufferReader reader) => new()
        {
            SceneName = reader.ReadString(0),
            Enabled = reader.ReadBool(1),
        };
    }
}
