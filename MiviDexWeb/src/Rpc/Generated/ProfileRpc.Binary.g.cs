using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class UpdateName_Args : IRpcSerializable<UpdateName_Args>
{
    public string GivenName { get; set; }
    public string FamilyName { get; set; }

    public static IRpcSerializer<UpdateName_Args> Serializer { get; } = new UpdateName_Args_Serializer();

    private sealed class UpdateName_Args_Serializer : IRpcSerializer<UpdateName_Args>
    {
        public RpcBuffer Serialize(UpdateName_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, UpdateName_Args value)
        {
            writer.WriteString(0, value.GivenName);
            writer.WriteString(1, value.FamilyName);
        }

        public UpdateName_Args Deserialize(FlatBufferReader reader) => new()
        {
            GivenName = reader.ReadString(0),
            FamilyName = reader.ReadString(1),
        };
    }
}

public sealed class ChangeEmail_Args : IRpcSerializable<ChangeEmail_Args>
{
    public string NewEmail { get; set; }

    public static IRpcSerializer<ChangeEmail_Args> Serializer { get; } = new ChangeEmail_Args_Serializer();

    private sealed class ChangeEmail_Args_Serializer : IRpcSerializer<ChangeEmail_Args>
    {
        public RpcBuffer Serialize(ChangeEmail_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ChangeEmail_Args value)
        {
            writer.WriteString(0, value.NewEmail);
        }

        public ChangeEmail_Args Deserialize(FlatBufferReader reader) => new()
        {
            NewEmail = reader.ReadString(0),
        };
    }
}

public sealed class VerifyEmail_Args : IRpcSerializable<VerifyEmail_Args>
{
    public string Code { get; set; }

    public static IRpcSerializer<VerifyEmail_Args> Serializer { get; } = new VerifyEmail_Args_Serializer();

    private sealed class VerifyEmail_Args_Serializer : IRpcSerializer<VerifyEmail_Args>
    {
        public RpcBuffer Serialize(VerifyEmail_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, VerifyEmail_Args value)
        {
            writer.WriteString(0, value.Code);
        }

        public VerifyEmail_Args Deserialize(FlatBufferReader reader) => new()
        {
            Code = reader.ReadString(0),
        };
    }
}

public sealed class ChangePassword_Args : IRpcSerializable<ChangePassword_Args>
{
    public string OldPassword { get; set; }
    public string NewPassword { get; set; }

    public static IRpcSerializer<ChangePassword_Args> Serializer { get; } = new ChangePassword_Args_Serializer();

    private sealed class ChangePassword_Args_Serializer : IRpcSerializer<ChangePassword_Args>
    {
        public RpcBuffer Serialize(ChangePassword_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, ChangePassword_Args value)
        {
            writer.WriteString(0, value.OldPassword);
            writer.WriteString(1, value.NewPassword);
        }

        public ChangePassword_Args Deserialize(FlatBufferReader reader) => new()
        {
            OldPassword = reader.ReadString(0),
            NewPassword = reader.ReadString(1),
        };
    }
}
