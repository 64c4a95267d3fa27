/*
 * Declares the RPC contract for the scene channel. It covers scene lifecycle, editor gizmo and
 * viewport state, entities and their components, script assets and the script assistant, prefabs,
 * asset folders and uploads, fonts and streaming, plus one event stream keyed by scene name. The
 * generated TypeScript clients show how such a contract reaches the browser. Each call is named
 * from the channel and the method in snake case, and each parameter is written as a FlatBuffer
 * field numbered by its position. Many operations take the scene name as their first argument to
 * pick the target scene.
 */
using MiviDex.Rpc;
using NordeTecIPC.LeagueBroadcast.Scene;

namespace MiviDex.Web.Rpc;

/// <summary>
/// The channel name prefixes every call of this interface, as account.login_email comes from the
/// account channel and its LoginEmail method, so renaming this value or a method changes the name
/// clients send.
/// </summary>
[FlatBuffersRpc("scene")]
public interface ISceneRpc
{
    Task<SceneListResultDto> ListScenes();
    Task<SceneDetailDto> GetScene(string sceneName);
    Task<SceneSummaryDto> CreateScene(string name);
    Task DeleteScene(string sceneName, bool deleteFiles);
    Task ActivateScene(string sceneName);
    Task DeactivateScene(string sceneName);
    Task SetEditMode(string sceneName, bool enabled);
    Task SaveScene(string sceneName);

    Task<GizmoStateDto> GetGizmoState();
    Task<GizmoStateDto> SetGizmoState(string mode, string coordinateSpace);
    Task<SceneEditorHudLayoutDto> GetSceneEditorHudLayout();
    /// <summary>
    /// The generated builders number fields in parameter order; LoginEmail, for example, writes
    /// email at 0 and password at 1. Reordering these eight arguments would therefore move each
    /// flag or edge to a different field.
    /// </summary>
    Task SetSceneEditorViewport(bool enabled, float left, float top, float right, float bottom, bool virtualEdgeScroll, bool suppressNativeEdgeScroll, bool releaseCursor);

    Task<EntityIdsResultDto> AddEntities(string sceneName, string componentsJson);
    /// <summary>
    /// These id lists take the same uint ids that AddEntities and DuplicateEntities hand back in
    /// EntityIdsResultDto.
    /// </summary>
    Task RemoveEntities(string sceneName, IList<uint> entityIds);
    Task<EntityIdsResultDto> DuplicateEntities(string sceneName, IList<uint> entityIds);
    Task SetSelection(string sceneName, IList<uint> selectedIds);
    Task FocusEntity(string sceneName, uint entityId);
    Task RenameEntity(string sceneName, uint entityId, string name);
    Task<SceneDetailDto> GetEntity(string sceneName, uint entityId);
    /// <summary>
    /// Kinds are bytes, the same type RemoveComponent takes, so one call can fetch several
    /// component kinds of an entity at once.
    /// </summary>
    Task<EntityComponentsResultDto> GetComponents(string sceneName, uint entityId, IList<byte> kinds);
    /// <summary>
    /// Batch and single-component payloads travel as plain strings, so the contract types only the
    /// string, not its inner layout.
    /// </summary>
    Task SetComponentBatch(string sceneName, string batchDataB64);
    Task SetComponent(string sceneName, uint entityId, string componentDataB64);
    Task RemoveComponent(string sceneName, uint entityId, byte kind);

    // Script asset management
    Task<ScriptLibraryResultDto> ListScriptLibrary(string sceneName);
    Task<ScriptAssetDto> GetScriptAsset(string sceneName, string scriptId);
    Task<ScriptAssetDto> CreateScriptAsset(string sceneName, string name, string content);
    Task<ScriptAssetDto> UpdateScriptAsset(string sceneName, string scriptId, string name, string content);
    Task DeleteScriptAsset(string sceneName, string scriptId);

    // Script validation
    Task<ScriptValidationResultDto> ValidateScript(string name, string content);

    Task<ExportResultDto> ExportScene(string sceneName);

    Task<SceneSummaryDto> ImportScene(string fileDataB64, string name);

    Task<ScriptErrorListResultDto> GetScriptErrors();

    Task<PrefabListResultDto> ListPrefabs(string sceneName);

    Task<PrefabDto> SavePrefab(string sceneName, string prefabJson);

    Task DeletePrefab(string sceneName, string prefabId);

    Task<PrefabDto> UpdatePrefab(string sceneName, string prefabId, string prefabJson);

    // Asset folders
    Task<AssetListResultDto> ListDecals();
    Task<AssetListResultDto> ListFonts();
    Task<AssetListResultDto> ListModels();
    Task<AssetFolderListResultDto> ListAssetFolders(string assetType);
    Task CreateAssetFolder(string assetType, string folderPath);
    Task DeleteAssetFolder(string assetType, string folderPath);
    Task<ModelAnimationListDto> GetModelAnimations(string name);
    Task<AssetContentResultDto> GetDecalContent(string name);
    Task<AssetInfoDto> UploadDecal(string fileName, string fileDataB64, string folderPath);
    Task<AssetInfoDto> UploadFont(string fileName, string fileDataB64, string fontName, string folderPath);
    Task<AssetInfoDto> UploadModel(string fileName, string fileDataB64, string folderPath);

    // Fonts
    Task<FontCatalogResultDto> GetFontCatalog();
    Task<FontInstallResultDto> InstallGoogleFont(string family, string variant);
    
    // Script Configuration & Assistant
    Task<ScriptApiResultDto> GetScriptApi();
    Task<ScriptAiSettingsDto> GetScriptAiSettings();
    /// <summary>
    /// The settings DTO is both argument and result, so callers send the whole object and get back
    /// the same shape.
    /// </summary>
    Task<ScriptAiSettingsDto> UpdateScriptAiSettings(ScriptAiSettingsDto settings);
    Task<ScriptAiHealthDto> CheckScriptAiHealth();
    Task<ScriptCompletionResultDto> CompleteScript(string prefix, string suffix);
    Task<ScriptAgentStartResultDto> StartScriptAgent(ScriptAgentRequestDto request);
    /// <summary>
    /// The agent is driven as separate start, query and cancel calls, linked by the string job id
    /// rather than held in one long request.
    /// </summary>
    Task<ScriptAgentJobDto> GetScriptAgentJob(string jobId);
    Task CancelScriptAgent(string jobId);
    Task<EntityScriptsResultDto> GetEntityScripts(string sceneName, uint entityId);

    // Streaming
    Task<StreamOfferResultDto> SendStreamOffer(string assetName, string sdpOffer, string iceServersJson);
    /// <summary>
    /// Every streaming call is keyed by asset name, from offer or endpoint creation through status
    /// queries to CloseStream.
    /// </summary>
    Task<StreamEndpointDto> CreateWhipEndpoint(string assetName);
    Task StartWhep(string assetName, string endpointUrl, string bearerToken);
    Task<StreamStatusDto> GetStreamStatus(string assetName);
    Task CloseStream(string assetName);

    /// <summary>
    /// Only this member returns an RpcSubscription instead of a Task. In the generated clients, a
    /// member marked this way is sent through client.subscribe rather than client.rpc.
    /// </summary>
    [RpcSubscribe]
    RpcSubscription<SceneEventWrapper> SubscribeEvents(string sceneName);
}
