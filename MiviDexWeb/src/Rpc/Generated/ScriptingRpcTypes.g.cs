#nullable enable
namespace MiviDex.Web.Rpc.Generated;

/// <summary>Generated serializer for ValidateScript method parameters.</summary>
public sealed class ValidateScript_Args : MiviDex.Rpc.IRpcSerializable<ValidateScript_Args>
{
    public string Name { get; set; }
    public string Content { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<ValidateScript_Args> Serializer { get; } = new ValidateScript_Args__Serializer();

    private sealed class ValidateScript_Args__Serializer : MiviDex.Rpc.IRpcSerializer<ValidateScript_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(ValidateScript_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, ValidateScript_Args value)
        {
            writer.WriteString(0, value.Name);
            writer.WriteString(1, value.Content);
        }

        public ValidateScript_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new ValidateScript_Args();
            result.Name = reader.ReadString(0);
            result.Content = reader.ReadString(1);
            return result;
        }
    }
}
/// <summary>Generated serializer for ExportScene method parameters.</summary>
public sealed class ExportScene_Args : MiviDex.Rpc.IRpcSerializable<ExportScene_Args>
{
    public string SceneName { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<ExportScene_Args> Serializer { get; } = new ExportScene_Args__Serializer();

    private sealed class ExportScene_Args__Serializer : MiviDex.Rpc.IRpcSerializer<ExportScene_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(ExportScene_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, ExportScene_Args value)
        {
            writer.WriteString(0, value.SceneName);
        }

        public ExportScene_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new ExportScene_Args();
            result.SceneName = reader.ReadString(0);
            return result;
        }
    }
}
/// <summary>Generated serializer for ImportScene method parameters.</summary>
public sealed class ImportScene_Args : MiviDex.Rpc.IRpcSerializable<ImportScene_Args>
{
    public string FileDataB64 { get; set; }
    public string Name { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<ImportScene_Args> Serializer { get; } = new ImportScene_Args__Serializer();

    private sealed class ImportScene_Args__Serializer : MiviDex.Rpc.IRpcSerializer<ImportScene_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(ImportScene_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, ImportScene_Args value)
        {
            writer.WriteString(0, value.FileDataB64);
            writer.WriteString(1, value.Name);
        }

        public ImportScene_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new ImportScene_Args();
            result.FileDataB64 = reader.ReadString(0);
            result.Name = reader.ReadString(1);
            return result;
        }
    }
}
/// <summary>Generated serializer for ListPrefabs method parameters.</summary>
public sealed class ListPrefabs_Args : MiviDex.Rpc.IRpcSerializable<ListPrefabs_Args>
{
    public string SceneName { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<ListPrefabs_Args> Serializer { get; } = new ListPrefabs_Args__Serializer();

    private sealed class ListPrefabs_Args__Serializer : MiviDex.Rpc.IRpcSerializer<ListPrefabs_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(ListPrefabs_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, ListPrefabs_Args value)
        {
            writer.WriteString(0, value.SceneName);
        }

        public ListPrefabs_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new ListPrefabs_Args();
            result.SceneName = reader.ReadString(0);
            return result;
        }
    }
}
/// <summary>Generated serializer for SavePrefab method parameters.</summary>
public sealed class SavePrefab_Args : MiviDex.Rpc.IRpcSerializable<SavePrefab_Args>
{
    public string SceneName { get; set; }
    public string PrefabJson { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<SavePrefab_Args> Serializer { get; } = new SavePrefab_Args__Serializer();

    private sealed class SavePrefab_Args__Serializer : MiviDex.Rpc.IRpcSerializer<SavePrefab_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(SavePrefab_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, SavePrefab_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteString(1, value.PrefabJson);
        }

        public SavePrefab_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new SavePrefab_Args();
            result.SceneName = reader.ReadString(0);
            result.PrefabJson = reader.ReadString(1);
            return result;
        }
    }
}
/// <summary>Generated serializer for DeletePrefab method parameters.</summary>
public sealed class DeletePrefab_Args : MiviDex.Rpc.IRpcSerializable<DeletePrefab_Args>
{
    public string SceneName { get; set; }
    public string PrefabId { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<DeletePrefab_Args> Serializer { get; } = new DeletePrefab_Args__Serializer();

    private sealed class DeletePrefab_Args__Serializer : MiviDex.Rpc.IRpcSerializer<DeletePrefab_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(DeletePrefab_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, DeletePrefab_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteString(1, value.PrefabId);
        }

        public DeletePrefab_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new DeletePrefab_Args();
            result.SceneName = reader.ReadString(0);
            result.PrefabId = reader.ReadString(1);
            return result;
        }
    }
}
/// <summary>Generated serializer for UpdatePrefab method parameters.</summary>
public sealed class UpdatePrefab_Args : MiviDex.Rpc.IRpcSerializable<UpdatePrefab_Args>
{
    public string SceneName { get; set; }
    public string PrefabId { get; set; }
    public string PrefabJson { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<UpdatePrefab_Args> Serializer { get; } = new UpdatePrefab_Args__Serializer();

    private sealed class UpdatePrefab_Args__Serializer : MiviDex.Rpc.IRpcSerializer<UpdatePrefab_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(UpdatePrefab_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(3);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, UpdatePrefab_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteString(1, value.PrefabId);
            writer.WriteString(2, value.PrefabJson);
        }

        public UpdatePrefab_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new UpdatePrefab_Args();
            result.SceneName = reader.ReadString(0);
            result.PrefabId = reader.ReadString(1);
            result.PrefabJson = reader.ReadString(2);
            return result;
        }
    }
}
/// <summary>Generated serializer for ListAssetFolders method parameters.</summary>
public sealed class ListAssetFolders_Args : MiviDex.Rpc.IRpcSerializable<ListAssetFolders_Args>
{
    public string AssetType { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<ListAssetFolders_Args> Serializer { get; } = new ListAssetFolders_Args__Serializer();

    private sealed class ListAssetFolders_Args__Serializer : MiviDex.Rpc.IRpcSerializer<ListAssetFolders_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(ListAssetFolders_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, ListAssetFolders_Args value)
        {
            writer.WriteString(0, value.AssetType);
        }

        public ListAssetFolders_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new ListAssetFolders_Args();
            result.AssetType = reader.ReadString(0);
            return result;
        }
    }
}
/// <summary>Generated serializer for CreateAssetFolder method parameters.</summary>
public sealed class CreateAssetFolder_Args : MiviDex.Rpc.IRpcSerializable<CreateAssetFolder_Args>
{
    public string AssetType { get; set; }
    public string FolderPath { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<CreateAssetFolder_Args> Serializer { get; } = new CreateAssetFolder_Args__Serializer();

    private sealed class CreateAssetFolder_Args__Serializer : MiviDex.Rpc.IRpcSerializer<CreateAssetFolder_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(CreateAssetFolder_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, CreateAssetFolder_Args value)
        {
            writer.WriteString(0, value.AssetType);
            writer.WriteString(1, value.FolderPath);
        }

        public CreateAssetFolder_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new CreateAssetFolder_Args();
            result.AssetType = reader.ReadString(0);
            result.FolderPath = reader.ReadString(1);
            return result;
        }
    }
}
/// <summary>Generated serializer for DeleteAssetFolder method parameters.</summary>
public sealed class DeleteAssetFolder_Args : MiviDex.Rpc.IRpcSerializable<DeleteAssetFolder_Args>
{
    public string AssetType { get; set; }
    public string FolderPath { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<DeleteAssetFolder_Args> Serializer { get; } = new DeleteAssetFolder_Args__Serializer();

    private sealed class DeleteAssetFolder_Args__Serializer : MiviDex.Rpc.IRpcSerializer<DeleteAssetFolder_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(DeleteAssetFolder_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, DeleteAssetFolder_Args value)
        {
            writer.WriteString(0, value.AssetType);
            writer.WriteString(1, value.FolderPath);
        }

        public DeleteAssetFolder_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new DeleteAssetFolder_Args();
            result.AssetType = reader.ReadString(0);
            result.FolderPath = reader.ReadString(1);
            return result;
        }
    }
}
/// <summary>Generated serializer for GetModelAnimations method parameters.</summary>
public sealed class GetModelAnimations_Args : MiviDex.Rpc.IRpcSerializable<GetModelAnimations_Args>
{
    public string Name { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<GetModelAnimations_Args> Serializer { get; } = new GetModelAnimations_Args__Serializer();

    private sealed class GetModelAnimations_Args__Serializer : MiviDex.Rpc.IRpcSerializer<GetModelAnimations_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(GetModelAnimations_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, GetModelAnimations_Args value)
        {
            writer.WriteString(0, value.Name);
        }

        public GetModelAnimations_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new GetModelAnimations_Args();
            result.Name = reader.ReadString(0);
            return result;
        }
    }
}
/// <summary>Generated serializer for GetDecalContent method parameters.</summary>
public sealed class GetDecalContent_Args : MiviDex.Rpc.IRpcSerializable<GetDecalContent_Args>
{
    public string Name { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<GetDecalContent_Args> Serializer { get; } = new GetDecalContent_Args__Serializer();

    private sealed class GetDecalContent_Args__Serializer : MiviDex.Rpc.IRpcSerializer<GetDecalContent_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(GetDecalContent_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, GetDecalContent_Args value)
        {
            writer.WriteString(0, value.Name);
        }

        public GetDecalContent_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new GetDecalContent_Args();
            result.Name = reader.ReadString(0);
            return result;
        }
    }
}
/// <summary>Generated serializer for UploadDecal method parameters.</summary>
public sealed class UploadDecal_Args : MiviDex.Rpc.IRpcSerializable<UploadDecal_Args>
{
    public string FileName { get; set; }
    public string FileDataB64 { get; set; }
    public string? FolderPath { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<UploadDecal_Args> Serializer { get; } = new UploadDecal_Args__Serializer();

    private sealed class UploadDecal_Args__Serializer : MiviDex.Rpc.IRpcSerializer<UploadDecal_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(UploadDecal_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(3);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, UploadDecal_Args value)
        {
            writer.WriteString(0, value.FileName);
            writer.WriteString(1, value.FileDataB64);
            if (value.FolderPath is not null)
            {
                writer.WriteString(2, value.FolderPath);
            }
        }

        public UploadDecal_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new UploadDecal_Args();
            result.FileName = reader.ReadString(0);
            result.FileDataB64 = reader.ReadString(1);
            result.FolderPath = reader.ReadString(2);
            return result;
        }
    }
}
/// <summary>Generated serializer for UploadFont method parameters.</summary>
public sealed class UploadFont_Args : MiviDex.Rpc.IRpcSerializable<UploadFont_Args>
{
    public string FileName { get; set; }
    public string FileDataB64 { get; set; }
    public string? FontName { get; set; }
    public string? FolderPath { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<UploadFont_Args> Serializer { get; } = new UploadFont_Args__Serializer();

    private sealed class UploadFont_Args__Serializer : MiviDex.Rpc.IRpcSerializer<UploadFont_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(UploadFont_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(4);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, UploadFont_Args value)
        {
            writer.WriteString(0, value.FileName);
            writer.WriteString(1, value.FileDataB64);
            if (value.FontName is not null)
            {
                writer.WriteString(2, value.FontName);
            }
            if (value.FolderPath is not null)
            {
                writer.WriteString(3, value.FolderPath);
            }
        }

        public UploadFont_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new UploadFont_Args();
            result.FileName = reader.ReadString(0);
            result.FileDataB64 = reader.ReadString(1);
            result.FontName = reader.ReadString(2);
            result.FolderPath = reader.ReadString(3);
            return result;
        }
    }
}
/// <summary>Generated serializer for UploadModel method parameters.</summary>
public sealed class UploadModel_Args : MiviDex.Rpc.IRpcSerializable<UploadModel_Args>
{
    public string FileName { get; set; }
    public string FileDataB64 { get; set; }
    public string? FolderPath { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<UploadModel_Args> Serializer { get; } = new UploadModel_Args__Serializer();

    private sealed class UploadModel_Args__Serializer : MiviDex.Rpc.IRpcSerializer<UploadModel_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(UploadModel_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(3);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, UploadModel_Args value)
        {
            writer.WriteString(0, value.FileName);
            writer.WriteString(1, value.FileDataB64);
            if (value.FolderPath is not null)
            {
                writer.WriteString(2, value.FolderPath);
            }
        }

        public UploadModel_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new UploadModel_Args();
            result.FileName = reader.ReadString(0);
            result.FileDataB64 = reader.ReadString(1);
            result.FolderPath = reader.ReadString(2);
            return result;
        }
    }
}
/// <summary>Generated serializer for InstallGoogleFont method parameters.</summary>
public sealed class InstallGoogleFont_Args : MiviDex.Rpc.IRpcSerializable<InstallGoogleFont_Args>
{
    public string Family { get; set; }
    public string? Variant { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<InstallGoogleFont_Args> Serializer { get; } = new InstallGoogleFont_Args__Serializer();

    private sealed class InstallGoogleFont_Args__Serializer : MiviDex.Rpc.IRpcSerializer<InstallGoogleFont_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(InstallGoogleFont_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, InstallGoogleFont_Args value)
        {
            writer.WriteString(0, value.Family);
            if (value.Variant is not null)
            {
                writer.WriteString(1, value.Variant);
            }
        }

        public InstallGoogleFont_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new InstallGoogleFont_Args();
            result.Family = reader.ReadString(0);
            result.Variant = reader.ReadString(1);
            return result;
        }
    }
}
/// <summary>Generated serializer for UpdateScriptAiSettings method parameters.</summary>
public sealed class UpdateScriptAiSettings_Args : MiviDex.Rpc.IRpcSerializable<UpdateScriptAiSettings_Args>
{
    public ScriptAiSettingsDto Settings { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<UpdateScriptAiSettings_Args> Serializer { get; } = new UpdateScriptAiSettings_Args__Serializer();

    private sealed class UpdateScriptAiSettings_Args__Serializer : MiviDex.Rpc.IRpcSerializer<UpdateScriptAiSettings_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(UpdateScriptAiSettings_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, UpdateScriptAiSettings_Args value)
        {
            writer.WriteTable(0, value.Settings, static (w, v) => ScriptAiSettingsDto.Serializer.WriteFields(w, v));
        }

        public UpdateScriptAiSettings_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new UpdateScriptAiSettings_Args();
            result.Settings = reader.ReadTable(0, static r => ScriptAiSettingsDto.Serializer.Deserialize(r))!;
            return result;
        }
    }
}
/// <summary>Generated serializer for CompleteScript method parameters.</summary>
public sealed class CompleteScript_Args : MiviDex.Rpc.IRpcSerializable<CompleteScript_Args>
{
    public string Prefix { get; set; }
    public string Suffix { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<CompleteScript_Args> Serializer { get; } = new CompleteScript_Args__Serializer();

    private sealed class CompleteScript_Args__Serializer : MiviDex.Rpc.IRpcSerializer<CompleteScript_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(CompleteScript_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, CompleteScript_Args value)
        {
            writer.WriteString(0, value.Prefix);
            writer.WriteString(1, value.Suffix);
        }

        public CompleteScript_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new CompleteScript_Args();
            result.Prefix = reader.ReadString(0);
            result.Suffix = reader.ReadString(1);
            return result;
        }
    }
}
/// <summary>Generated serializer for StartScriptAgent method parameters.</summary>
public sealed class StartScriptAgent_Args : MiviDex.Rpc.IRpcSerializable<StartScriptAgent_Args>
{
    public ScriptAgentRequestDto Request { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<StartScriptAgent_Args> Serializer { get; } = new StartScriptAgent_Args__Serializer();

    private sealed class StartScriptAgent_Args__Serializer : MiviDex.Rpc.IRpcSerializer<StartScriptAgent_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(StartScriptAgent_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, StartScriptAgent_Args value)
        {
            writer.WriteTable(0, value.Request, static (w, v) => ScriptAgentRequestDto.Serializer.WriteFields(w, v));
        }

        public StartScriptAgent_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new StartScriptAgent_Args();
            result.Request = reader.ReadTable(0, static r => ScriptAgentRequestDto.Serializer.Deserialize(r))!;
            return result;
        }
    }
}
/// <summary>Generated serializer for GetScriptAgentJob method parameters.</summary>
public sealed class GetScriptAgentJob_Args : MiviDex.Rpc.IRpcSerializable<GetScriptAgentJob_Args>
{
    public string JobId { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<GetScriptAgentJob_Args> Serializer { get; } = new GetScriptAgentJob_Args__Serializer();

    private sealed class GetScriptAgentJob_Args__Serializer : MiviDex.Rpc.IRpcSerializer<GetScriptAgentJob_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(GetScriptAgentJob_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, GetScriptAgentJob_Args value)
        {
            writer.WriteString(0, value.JobId);
        }

        public GetScriptAgentJob_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new GetScriptAgentJob_Args();
            result.JobId = reader.ReadString(0);
            return result;
        }
    }
}
/// <summary>Generated serializer for CancelScriptAgent method parameters.</summary>
public sealed class CancelScriptAgent_Args : MiviDex.Rpc.IRpcSerializable<CancelScriptAgent_Args>
{
    public string JobId { get; set; }

    public static MiviDex.Rpc.IRpcSerializer<CancelScriptAgent_Args> Serializer { get; } = new CancelScriptAgent_Args__Serializer();

    private sealed class CancelScriptAgent_Args__Serializer : MiviDex.Rpc.IRpcSerializer<CancelScriptAgent_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(CancelScriptAgent_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, CancelScriptAgent_Args value)
        {
            writer.WriteString(0, value.JobId);
        }

        public CancelScriptAgent_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var result = new CancelScriptAgent_Args();
            result.JobId = reader.ReadString(0);
            return result;
        }
    }
}
