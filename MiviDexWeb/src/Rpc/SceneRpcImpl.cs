using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Farsight.Auth;
using Farsight.BBObject;
using FlatSharp;
using MiviDex.Common.Api.Scene.Events;
using MiviDex.Rpc;
using MiviDex.Web.Services;
using MiviDex.Web.Services.StreamTextures;
using NordeTecIPC.LeagueBroadcast.Commands;
using NordeTecIPC.LeagueBroadcast.Entity;
using NordeTecIPC.LeagueBroadcast.Scene;

namespace MiviDex.Web.Rpc;

/// <summary>
/// The "scene" RPC service over the scene library: scenes, entities and components, the shared
/// script library, prefabs, assets, fonts, the script assistant, stream textures and the scene
/// event stream. Entity ids are the library's ids narrowed to uint.
/// </summary>
public sealed class SceneRpcImpl(
    SceneManager sceneManager,
    SceneEventBroadcaster broadcaster,
    ScriptAiService scriptAi,
    FontManager fontManager,
    GizmoHotkeyHandler gizmo,
    StreamTextureSessionService streams,
    IHttpClientFactory httpClientFactory,
    IFeatureProvider featureProvider) : ISceneRpc
{
    /// <summary>
    /// The scene editor's three roles. Holding any one of them opens every scene, entity, asset,
    /// font and stream call.
    /// </summary>
    private static readonly Feature[] SceneEditor = [Feature.SceneEditorViewer, Feature.SceneEditorOperator, Feature.SceneEditorDirector];
    /// <summary>
    /// These features gate only the script API and the script assistant calls.
    /// </summary>
    private static readonly Feature[] ScriptEditor = [Feature.SceneEditorEdit, Feature.SceneEditorView, Feature.ScriptEditorAccess];

    public Task<SceneListResultDto> ListScenes()
    {
        RequireFeature(SceneEditor);
        return Task.FromResult(new SceneListResultDto { Scenes = sceneManager.Scenes.Select(ToSummary).ToList() });
    }

    public Task<SceneDetailDto> GetScene(string sceneName)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        return Task.FromResult(ToDetail(scene, scene.GetAllEntities()));
    }

    public Task<SceneSummaryDto> CreateScene(string name)
    {
        RequireFeature(SceneEditor);
        // Wrapped so that a refusal by the library maps to 404, 409, 400 or 403 rather than
        // failing the call.
        return Refusals(async () => ToSummary(await sceneManager.CreateSceneAsync(name)));
    }

    public Task DeleteScene(string sceneName, bool deleteFiles)
    {
        RequireFeature(SceneEditor);
        // The name is checked first, so an unknown scene answers 404.
        RequireScene(sceneName);
        sceneManager.DeleteScene(sceneName, deleteFiles);
        return Task.CompletedTask;
    }

    public Task ActivateScene(string sceneName)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName).IsActive = true;
        return Task.CompletedTask;
    }

    public Task DeactivateScene(string sceneName)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName).IsActive = false;
        return Task.CompletedTask;
    }

    public Task SetEditMode(string sceneName, bool enabled)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        // Turning edit mode on makes this scene the only one in it. Turning it off clears edit
        // mode only when this scene holds it, so another scene's edit mode is left alone.
        if (enabled)
            sceneManager.SetExclusiveEditMode(scene);
        else if (scene.IsEditMode)
            sceneManager.SetExclusiveEditMode(null);
        return Task.CompletedTask;
    }

    public Task SaveScene(string sceneName)
    {
        RequireFeature(SceneEditor);
        return RequireScene(sceneName).SaveAsync();
    }

    public Task<GizmoStateDto> GetGizmoState()
    {
        RequireFeature(SceneEditor);
        return Task.FromResult(ToGizmoDto(gizmo.GetGizmoState()));
    }

    public async Task<GizmoStateDto> SetGizmoState(string mode, string coordinateSpace)
    {
        RequireFeature(SceneEditor);
        // Both names are validated before anything is sent, so an unknown coordinate space leaves
        // the mode as it was.
        var targetMode = mode switch
        {
            "translate" => GizmoModeChange.Move,
            "rotate" => GizmoModeChange.Rotate,
            "scale" => GizmoModeChange.Scale,
            _ => throw RpcException.BadRequest($"Unknown gizmo mode '{mode}'.")
        };
        var targetSpace = coordinateSpace switch
        {
            "local" => GizmoSpaceChange.Local,
            "world" => GizmoSpaceChange.World,
            _ => throw RpcException.BadRequest($"Unknown coordinate space '{coordinateSpace}'.")
        };
        await gizmo.SetGizmoModeAsync(targetMode);
        await gizmo.SetGizmoCoordinateSpaceAsync(targetSpace);
        // The answer is the state read back afterwards, not the values requested.
        return ToGizmoDto(gizmo.GetGizmoState());
    }

    // The HUD layout and the editor viewport belong to the game window; the game module that
    // reports and takes them is not connected, so the layout is unavailable and the viewport is
    // not sent anywhere.
    public Task<SceneEditorHudLayoutDto> GetSceneEditorHudLayout()
    {
        RequireFeature(SceneEditor);
        return Task.FromResult(new SceneEditorHudLayoutDto { Available = false });
    }

    public Task SetSceneEditorViewport(bool enabled, float left, float top, float right, float bottom, bool virtualEdgeScroll, bool suppressNativeEdgeScroll, bool releaseCursor)
    {
        RequireFeature(SceneEditor);
        return Task.CompletedTask;
    }

    /// <summary>The JSON is one entity object or an array of them, in the scene editor's entity JSON.</summary>
    public Task<EntityIdsResultDto> AddEntities(string sceneName, string componentsJson)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        using var document = ParseJson(componentsJson);
        // A single object is handled as a one-item array.
        var items = document.RootElement.ValueKind == JsonValueKind.Array
            ? document.RootElement.EnumerateArray().ToList()
            : [document.RootElement];
        // Every item is parsed before the first is added, so malformed entity JSON adds nothing.
        var records = items.Select(item => SceneEntityData.ParseToEntityRecord(item.GetRawText())).ToList();
        // Ids come back in input order. An entity parsed without components is added with an empty
        // list.
        var ids = records.Select(record => (uint)scene.AddEntity(record.Name, record.Components ?? []).Id).ToList();
        return Task.FromResult(new EntityIdsResultDto { EntityIds = ids });
    }

    public Task RemoveEntities(string sceneName, IList<uint> entityIds)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        foreach (var id in entityIds)
            scene.RemoveEntity(id);
        return Task.CompletedTask;
    }

    public Task<EntityIdsResultDto> DuplicateEntities(string sceneName, IList<uint> entityIds)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        // Copies that come back null are dropped, so the result can be shorter than the request
        // and its positions need not match the input ids.
        var ids = entityIds.Select(id => scene.DuplicateEntity(id)).OfType<EntityRecord>().Select(copy => (uint)copy.Id).ToList();
        return Task.FromResult(new EntityIdsResultDto { EntityIds = ids });
    }

    public Task SetSelection(string sceneName, IList<uint> selectedIds)
    {
        RequireFeature(SceneEditor);
        // The wire carries uint ids, and they are widened back to ulong for the library's
        // selection.
        return RequireScene(sceneName).SetSelectionAsync(selectedIds.Select(id => (ulong)id).ToList());
    }

    /// <summary>Moves the game camera onto the entity; without a connected game the camera stays.</summary>
    public Task FocusEntity(string sceneName, uint entityId)
    {
        RequireFeature(SceneEditor);
        var entity = RequireEntity(RequireScene(sceneName), entityId);
        // An entity without a Transform sends nothing. Only the position is passed; the remaining
        // numeric camera arguments are zero.
        if (Find(entity, Component.ItemKind.Transform)?.Transform is { } transform)
            Farsight.LeagueConnector.SendCameraTarget(transform.Position.X, transform.Position.Y, transform.Position.Z, 0, 0, 0, 0, 0, 0, true, 0);
        return Task.CompletedTask;
    }

    public Task RenameEntity(string sceneName, uint entityId, string name)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        return Refusals(() =>
        {
            scene.RenameEntity(entityId, name);
            return Task.CompletedTask;
        });
    }

    /// <summary>The scene's detail holding only the one entity.</summary>
    public Task<SceneDetailDto> GetEntity(string sceneName, uint entityId)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        // The detail's EntityCount is still the whole scene's count, not one.
        return Task.FromResult(ToDetail(scene, [RequireEntity(scene, entityId)]));
    }

    /// <summary>An empty kind list returns every component.</summary>
    public Task<EntityComponentsResultDto> GetComponents(string sceneName, uint entityId, IList<byte> kinds)
    {
        RequireFeature(SceneEditor);
        var entity = RequireEntity(RequireScene(sceneName), entityId);
        // Kinds are compared as bytes, the same values ComponentDto.Kind carries.
        var components = (entity.Components ?? [])
            .Where(c => kinds.Count == 0 || kinds.Contains((byte)c.Kind))
            .Select(ToComponentDto)
            .ToList();
        return Task.FromResult(new EntityComponentsResultDto { EntityId = entityId, Components = components });
    }

    /// <summary>The batch is a run of SetComponent messages, each after its length as 4 little-endian bytes.</summary>
    public async Task SetComponentBatch(string sceneName, string batchDataB64)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        var data = DecodeBase64(batchDataB64);
        var batch = new List<SetComponent>();
        // Each frame is a 4-byte little-endian length followed by that many bytes. Example: a
        // 10-byte message at offset 0 covers bytes 0 to 13, and the next frame starts at 14. Empty
        // data gives an empty batch.
        for (int offset = 0; offset < data.Length;)
        {
            // Fewer than 4 bytes left cannot hold a length, so trailing bytes are refused rather
            // than ignored.
            if (data.Length - offset < 4)
                throw RpcException.BadRequest("The component batch ends inside a length.");
            int length = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(offset, 4));
            // The length is compared with the bytes left rather than summing offset + 4 + length,
            // so a length near int.MaxValue cannot overflow past the check; negative lengths are
            // refused too.
            if (length < 0 || length > data.Length - offset - 4)
                throw RpcException.BadRequest("The component batch holds a length past its end.");
            // The frame is copied out because the parser is given an array, not a slice.
            batch.Add(NordeTecIPC.LeagueBroadcast.Scene.SetComponent.Serializer.Parse(new ArrayInputBuffer(data.AsSpan(offset + 4, length).ToArray())));
            offset += 4 + length;
        }
        // Every frame is parsed before the batch is applied, so one malformed frame rejects the
        // whole batch with nothing changed.
        await Refusals(() => scene.SetComponentBatchAsync(batch));
    }

    public async Task SetComponent(string sceneName, uint entityId, string componentDataB64)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        var request = NordeTecIPC.LeagueBroadcast.Scene.SetComponent.Serializer.Parse(new ArrayInputBuffer(DecodeBase64(componentDataB64)));
        // A component whose kind is NONE is refused as 400 before it reaches the scene.
        if (request.Component.Kind == Component.ItemKind.NONE)
            throw RpcException.BadRequest("The component has no kind.");
        await Refusals(() => scene.SetComponentAsync(entityId, request.Component));
    }

    public Task RemoveComponent(string sceneName, uint entityId, byte kind)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        return Refusals(() => scene.RemoveComponentAsync(entityId, (ComponentKind)kind));
    }

    public Task<ScriptLibraryResultDto> ListScriptLibrary(string sceneName)
    {
        RequireFeature(SceneEditor);
        // The scene name is only checked to exist; the script library is shared by all scenes.
        RequireScene(sceneName);
        return Task.FromResult(new ScriptLibraryResultDto { Assets = sceneManager.GetScripts().Select(ToScriptAssetDto).ToList() });
    }

    public Task<ScriptAssetDto> GetScriptAsset(string sceneName, string scriptId)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName);
        var script = sceneManager.GetScript(scriptId) ?? throw RpcException.NotFound($"Script '{scriptId}' does not exist.");
        return Task.FromResult(ToScriptAssetDto(script));
    }

    public Task<ScriptAssetDto> CreateScriptAsset(string sceneName, string name, string content)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName);
        return Refusals(async () => ToScriptAssetDto(await sceneManager.CreateScriptAsync(name, content)));
    }

    public Task<ScriptAssetDto> UpdateScriptAsset(string sceneName, string scriptId, string name, string content)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName);
        return Refusals(async () => ToScriptAssetDto(await sceneManager.UpdateScriptAsync(scriptId, name, content)));
    }

    public Task DeleteScriptAsset(string sceneName, string scriptId)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName);
        return Refusals(() =>
        {
            sceneManager.DeleteScript(scriptId);
            return Task.CompletedTask;
        });
    }

    public Task<ScriptValidationResultDto> ValidateScript(string name, string content)
    {
        RequireFeature(SceneEditor);
        var result = ScriptValidator.Validate(content);
        return Task.FromResult(new ScriptValidationResultDto { Valid = result.Valid, Message = result.Message, LineNumber = result.LineNumber });
    }

    public async Task<ExportResultDto> ExportScene(string sceneName)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName);
        return new ExportResultDto { FileDataB64 = Convert.ToBase64String(await sceneManager.ExportSceneAsync(sceneName)) };
    }

    public async Task<SceneSummaryDto> ImportScene(string fileDataB64, string name)
    {
        RequireFeature(SceneEditor);
        // A fresh GUID name keeps concurrent imports from sharing a temp file.
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}_scene.zip");
        try
        {
            await File.WriteAllBytesAsync(path, DecodeBase64(fileDataB64));
            // Refusals turns the library's refusals into 4xx codes. A null scene means the file
            // held none.
            var scene = await Refusals(() => sceneManager.ImportSceneAsync(path, name)) ?? throw RpcException.BadRequest("The file holds no scene.");
            return ToSummary(scene);
        }
        catch (System.IO.InvalidDataException)
        {
            // InvalidDataException is not among the types Refusals maps, so a file the importer
            // cannot read is caught here as 400.
            throw RpcException.BadRequest("The file is not a scene export.");
        }
        finally
        {
            // Runs on every path, refusals included, so no upload is left in the temp directory.
            File.Delete(path);
        }
    }

    public Task<ScriptErrorListResultDto> GetScriptErrors()
    {
        RequireFeature(SceneEditor);
        return Task.FromResult(new ScriptErrorListResultDto
        {
            Errors = sceneManager.GetScriptErrors().Select(e => new ScriptErrorDto { ScriptName = e.ScriptName, Message = e.Message, LineNumber = e.LineNumber }).ToList()
        });
    }

    public Task<PrefabListResultDto> ListPrefabs(string sceneName)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName);
        return Task.FromResult(new PrefabListResultDto { Prefabs = sceneManager.GetPrefabs().Select(ToPrefabDto).ToList() });
    }

    /// <summary>The prefab JSON holds its name and the entity data, as entityDataJson text or an entityData object.</summary>
    public async Task<PrefabDto> SavePrefab(string sceneName, string prefabJson)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName);
        // SavePrefab passes no id, while UpdatePrefab below passes the id of the prefab to
        // replace.
        var (name, data) = ParsePrefab(prefabJson);
        return ToPrefabDto(await sceneManager.SavePrefabAsync(null, name, data));
    }

    public Task DeletePrefab(string sceneName, string prefabId)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName);
        sceneManager.DeletePrefab(prefabId);
        return Task.CompletedTask;
    }

    public async Task<PrefabDto> UpdatePrefab(string sceneName, string prefabId, string prefabJson)
    {
        RequireFeature(SceneEditor);
        RequireScene(sceneName);
        var (name, data) = ParsePrefab(prefabJson);
        return ToPrefabDto(await Refusals(() => sceneManager.SavePrefabAsync(prefabId, name, data)));
    }

    public Task<AssetListResultDto> ListDecals() => Task.FromResult(ListAssets(SceneAssetType.Decal));
    public Task<AssetListResultDto> ListFonts() => Task.FromResult(ListAssets(SceneAssetType.Font));
    public Task<AssetListResultDto> ListModels() => Task.FromResult(ListAssets(SceneAssetType.Model));

    public Task<AssetFolderListResultDto> ListAssetFolders(string assetType)
    {
        RequireFeature(SceneEditor);
        return Task.FromResult(new AssetFolderListResultDto { Folders = sceneManager.AssetManager.GetFolders(ParseAssetType(assetType)).ToList() });
    }

    public Task CreateAssetFolder(string assetType, string folderPath)
    {
        RequireFeature(SceneEditor);
        sceneManager.AssetManager.CreateFolder(ParseAssetType(assetType), folderPath);
        return Task.CompletedTask;
    }

    public Task DeleteAssetFolder(string assetType, string folderPath)
    {
        RequireFeature(SceneEditor);
        sceneManager.AssetManager.DeleteFolder(ParseAssetType(assetType), folderPath);
        return Task.CompletedTask;
    }

    /// <summary>The animation names a glTF model (.gltf or .glb) declares.</summary>
    public async Task<ModelAnimationListDto> GetModelAnimations(string name)
    {
        RequireFeature(SceneEditor);
        var asset = sceneManager.AssetManager.Find(SceneAssetType.Model, name) ?? throw RpcException.NotFound($"Model '{name}' does not exist.");
        var bytes = await File.ReadAllBytesAsync(asset.FullPath);
        // A binary glTF (.glb) begins with its magic number. Its JSON chunk length sits at byte
        // 12, and the JSON itself begins at byte 20, after the 12-byte header and the chunk's
        // 8-byte length and type. Anything else is parsed whole as .gltf JSON.
        var json = bytes.Length >= 20 && BinaryPrimitives.ReadUInt32LittleEndian(bytes) == 0x46546C67
            ? bytes.AsMemory(20, BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(12)))
            : bytes.AsMemory();
        using var document = JsonDocument.Parse(json);
        // An animation without a non-empty name is listed by its index; an unnamed second entry
        // becomes animation_1. A model with no animations array gives an empty list.
        var animations = document.RootElement.TryGetProperty("animations", out var list) && list.ValueKind == JsonValueKind.Array
            ? list.EnumerateArray().Select((a, i) => a.TryGetProperty("name", out var n) && n.GetString() is { Length: > 0 } s ? s : $"animation_{i}").ToList()
            : new List<string>();
        return new ModelAnimationListDto { Animations = animations };
    }

    public async Task<AssetContentResultDto> GetDecalContent(string name)
    {
        RequireFeature(SceneEditor);
        var asset = sceneManager.AssetManager.Find(SceneAssetType.Decal, name) ?? throw RpcException.NotFound($"Decal '{name}' does not exist.");
        // The extension is given without its dot, e.g. "png" for a .png decal.
        return new AssetContentResultDto
        {
            Name = asset.Name,
            Extension = Path.GetExtension(asset.Name).TrimStart('.'),
            ContentB64 = Convert.ToBase64String(await File.ReadAllBytesAsync(asset.FullPath))
        };
    }

    public async Task<AssetInfoDto> UploadDecal(string fileName, string fileDataB64, string folderPath)
    {
        RequireFeature(SceneEditor);
        return ToAssetInfo(await sceneManager.AssetManager.AddAsync(SceneAssetType.Decal, fileName, DecodeBase64(fileDataB64), folderPath));
    }

    /// <summary>A font name, when given, names the file in place of the uploaded file's name.</summary>
    public async Task<AssetInfoDto> UploadFont(string fileName, string fileDataB64, string fontName, string folderPath)
    {
        RequireFeature(SceneEditor);
        // The uploaded name supplies only the extension: fontName Title with file a.ttf is stored
        // as Title.ttf. A blank fontName keeps the file's own name.
        var target = string.IsNullOrWhiteSpace(fontName) ? fileName : fontName + Path.GetExtension(fileName);
        return ToAssetInfo(await sceneManager.AssetManager.AddAsync(SceneAssetType.Font, target, DecodeBase64(fileDataB64), folderPath));
    }

    public async Task<AssetInfoDto> UploadModel(string fileName, string fileDataB64, string folderPath)
    {
        RequireFeature(SceneEditor);
        return ToAssetInfo(await sceneManager.AssetManager.AddAsync(SceneAssetType.Model, fileName, DecodeBase64(fileDataB64), folderPath));
    }

    public Task<FontCatalogResultDto> GetFontCatalog()
    {
        RequireFeature(SceneEditor);
        var families = fontManager.GetFontFamilies();
        // Uploaded fonts are listed by file name without extension, the form that UploadFont's
        // fontName sets.
        return Task.FromResult(new FontCatalogResultDto
        {
            Google = families.Google.Select(f => new FontCatalogEntryDto { Name = f, Source = "google" }).ToList(),
            Uploaded = sceneManager.AssetManager.GetAssets(SceneAssetType.Font).Select(f => new FontCatalogEntryDto { Name = Path.GetFileNameWithoutExtension(f.Name), Source = "uploaded" }).ToList(),
            System = families.Browser.Select(f => new FontCatalogEntryDto { Name = f, Source = "system" }).ToList()
        });
    }

    /// <summary>Downloads one variant of a Google font from the catalogue into the scene fonts.</summary>
    public async Task<FontInstallResultDto> InstallGoogleFont(string family, string variant)
    {
        RequireFeature(SceneEditor);
        var font = fontManager.GetFont(family) ?? throw RpcException.NotFound($"Font '{family}' is not in the catalogue.");
        // A blank variant means regular.
        var key = string.IsNullOrWhiteSpace(variant) ? "regular" : variant;
        if (!font.Files.TryGetValue(key, out var url))
            throw RpcException.NotFound($"Font '{family}' has no variant '{key}'.");
        var data = await httpClientFactory.CreateClient().GetByteArrayAsync(url);
        // The font is stored as family-variant plus the extension of the URL's path, with the
        // query ignored. Family F, variant 700 and a .ttf URL give F-700.ttf; the result reports
        // the name without its extension.
        var name = $"{family}-{key}";
        await sceneManager.AssetManager.AddAsync(SceneAssetType.Font, name + Path.GetExtension(new Uri(url).AbsolutePath), data, "");
        return new FontInstallResultDto { Name = name, Source = "google" };
    }

    // The AngelScript API is registered by the script engine inside the game module, which is not
    // connected, so there is no API description to hand out.
    public Task<ScriptApiResultDto> GetScriptApi()
    {
        RequireFeature(ScriptEditor);
        return Task.FromResult(new ScriptApiResultDto { ApiJson = "{}" });
    }

    public Task<ScriptAiSettingsDto> GetScriptAiSettings()
    {
        RequireFeature(ScriptEditor);
        return Task.FromResult(scriptAi.GetSettings());
    }

    public Task<ScriptAiSettingsDto> UpdateScriptAiSettings(ScriptAiSettingsDto settings)
    {
        RequireFeature(ScriptEditor);
        return Task.FromResult(scriptAi.UpdateSettings(settings));
    }

    public Task<ScriptAiHealthDto> CheckScriptAiHealth()
    {
        RequireFeature(ScriptEditor);
        return scriptAi.CheckHealthAsync();
    }

    public async Task<ScriptCompletionResultDto> CompleteScript(string prefix, string suffix)
    {
        RequireFeature(ScriptEditor);
        return new() { Completion = await scriptAi.CompleteAsync(prefix, suffix) };
    }

    public Task<ScriptAgentStartResultDto> StartScriptAgent(ScriptAgentRequestDto request)
    {
        RequireFeature(ScriptEditor);
        RequireScene(request.SceneName);
        return Task.FromResult(new ScriptAgentStartResultDto { JobId = scriptAi.StartAgent(request) });
    }

    public Task<ScriptAgentJobDto> GetScriptAgentJob(string jobId)
    {
        RequireFeature(ScriptEditor);
        return Task.FromResult(scriptAi.GetAgentJob(jobId));
    }

    public Task CancelScriptAgent(string jobId)
    {
        RequireFeature(ScriptEditor);
        scriptAi.CancelAgent(jobId);
        return Task.CompletedTask;
    }

    public Task<EntityScriptsResultDto> GetEntityScripts(string sceneName, uint entityId)
    {
        RequireFeature(SceneEditor);
        var entity = RequireEntity(RequireScene(sceneName), entityId);
        // An entity without a Script component lists no scripts.
        var scripts = Find(entity, Component.ItemKind.Script)?.Script?.Scripts ?? [];
        return Task.FromResult(new EntityScriptsResultDto { Scripts = scripts.Select(ToScriptEntryDto).ToList() });
    }

    public async Task<StreamOfferResultDto> SendStreamOffer(string assetName, string sdpOffer, string iceServersJson)
    {
        RequireFeature(SceneEditor);
        var result = await StreamTextureConnector.SendSDPOfferAsync(assetName, sdpOffer, iceServersJson);
        // A null result, a failure or a missing answer all become 400, with the renderer's error
        // text when one was given.
        if (result?.Success != true || result.SDPAnswer is null)
            throw RpcException.BadRequest(result?.Error ?? "The renderer did not answer the offer.");
        return new StreamOfferResultDto { SdpAnswer = result.SDPAnswer };
    }

    // Stream textures fed from outside are a Pro feature, checked by the session service.
    public Task<StreamEndpointDto> CreateWhipEndpoint(string assetName)
    {
        RequireFeature(SceneEditor);
        return Task.FromResult(new StreamEndpointDto { Url = streams.CreateWhipEndpoint(assetName, true) });
    }

    public Task StartWhep(string assetName, string endpointUrl, string bearerToken)
    {
        RequireFeature(SceneEditor);
        return Refusals(() => streams.StartWhepAsync(assetName, endpointUrl, bearerToken, true));
    }

    public async Task<StreamStatusDto> GetStreamStatus(string assetName)
    {
        RequireFeature(SceneEditor);
        var status = await streams.GetStatusAsync(assetName);
        // A null status from the session service is answered with a default status, not an error.
        return status is null
            ? new StreamStatusDto()
            : new StreamStatusDto { State = status.State, Error = status.Error, Codec = status.Codec, Width = status.Width, Height = status.Height, LastFrameUnixMs = status.LastFrameUnixMs };
    }

    public Task CloseStream(string assetName)
    {
        RequireFeature(SceneEditor);
        return streams.CloseAssetAsync(assetName);
    }

    public RpcSubscription<SceneEventWrapper> SubscribeEvents(string sceneName)
    {
        RequireFeature(SceneEditor);
        var scene = RequireScene(sceneName);
        // The scene is resolved once here, and the event reader keeps that instance for the life
        // of the subscription.
        return RpcSubscription<SceneEventWrapper>.Create("scene.events", () => ReadEvents(scene));
    }

    private async IAsyncEnumerable<SceneEventWrapper> ReadEvents(Scene scene, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // Each subscription gets its own reader from the broadcaster. The finally hands it back
        // when the consumer stops, cancels or fails.
        var (reader, unsubscribe) = broadcaster.Subscribe();
        try
        {
            await foreach (var wrapper in reader.ReadAllAsync(cancellationToken))
            {
                // Events are matched on the scene's native id, the id the events carry. Events of
                // other kinds yield no id and are never forwarded.
                if (EventSceneId(wrapper) == scene.NativeSceneId)
                    yield return wrapper;
            }
        }
        finally
        {
            unsubscribe();
        }
    }

    /// <summary>
    /// The first of the three event kinds present supplies the scene id; the result is null when
    /// none is present.
    /// </summary>
    private static uint? EventSceneId(SceneEventWrapper wrapper) =>
        wrapper.Event?.TransformUpdates?.SceneId ?? wrapper.Event?.EntityChanged?.SceneId ?? wrapper.Event?.SelectionChanged?.SceneId;

    /// <summary>
    /// Every public method calls this first with the features of its REST twin: the scene editor's
    /// (/api/scene-editor) for scenes, entities, the script library, prefabs, assets and streams, the
    /// script editor's (/api/scripting/editor) for the script assistant. Without one of them the
    /// caller gets 403 before anything is read or changed.
    /// </summary>
    private void RequireFeature(Feature[] features)
    {
        // Holding any one of the listed features is enough. The 403 message joins all of their
        // names with " or ".
        if (!features.Any(featureProvider.HasFeature))
            throw new RpcException(403, $"This operation requires the {string.Join(" or ", features)} feature.");
    }

    /// <summary>
    /// Runs a call into the scene library or the stream sessions and answers their refusals of the
    /// caller's request as the scene editor's REST API does: a missing item 404, a refused change
    /// 409, a bad value 400; a stream above the account's tier 403.
    /// </summary>
    private static async Task<T> Refusals<T>(Func<Task<T>> call)
    {
        // Only these four types are mapped, and subclasses map with their base:
        // ObjectDisposedException becomes 409 and ArgumentNullException becomes 400. Any other
        // exception passes out unchanged.
        try
        {
            return await call();
        }
        catch (KeyNotFoundException ex)
        {
            throw RpcException.NotFound(ex.Message);
        }
        catch (InvalidOperationException ex)
        {
            throw RpcException.Conflict(ex.Message);
        }
        catch (ArgumentException ex)
        {
            throw RpcException.BadRequest(ex.Message);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw new RpcException(403, ex.Message);
        }
    }

    /// <summary>
    /// The untyped form reuses the typed mapping with a throwaway result.
    /// </summary>
    private static Task Refusals(Func<Task> call) => Refusals(async () =>
    {
        await call();
        return true;
    });

    /// <summary>
    /// Unknown names answer 404. Every scene-scoped call goes through this after the feature check.
    /// </summary>
    private Scene RequireScene(string sceneName) =>
        sceneManager.GetScene(sceneName) ?? throw RpcException.NotFound($"Scene '{sceneName}' does not exist.");

    private static EntityRecord RequireEntity(Scene scene, uint entityId) =>
        scene.GetEntity(entityId) ?? throw RpcException.NotFound($"Entity {entityId} does not exist in scene '{scene.Name}'.");

    /// <summary>
    /// Returns the first component of the kind. The result is null when the entity has none or its
    /// component list is null.
    /// </summary>
    private static Component? Find(EntityRecord entity, Component.ItemKind kind) =>
        (entity.Components ?? []).Where(c => c.Kind == kind).Select(c => (Component?)c).FirstOrDefault();

    private static SceneSummaryDto ToSummary(Scene scene) => new()
    {
        SceneId = scene.SceneId,
        Name = scene.Name,
        IsActive = scene.IsActive,
        Editable = scene.Editable,
        ZOrder = scene.ZOrder,
        EntityCount = scene.GetAllEntities().Count
    };

    /// <summary>
    /// EntityCount always counts the whole scene, even when entities holds only part of it, as in
    /// GetEntity. In each summary a missing Visibility reads as visible, and a missing Transform
    /// gives parent 0. The type is the first renderer or stream kind in snake_case, e.g.
    /// MeshRenderer becomes mesh_renderer.
    /// </summary>
    private SceneDetailDto ToDetail(Scene scene, IEnumerable<EntityRecord> entities) => new()
    {
        SceneId = scene.SceneId,
        Name = scene.Name,
        IsActive = scene.IsActive,
        Editable = scene.Editable,
        ZOrder = scene.ZOrder,
        EntityCount = scene.GetAllEntities().Count,
        Entities = entities.Select(ToEntitySummary).ToList(),
        ScriptLibrary = sceneManager.GetScripts().Select(ToScriptAssetDto).ToList()
    };

    /// <summary>The type is the entity's first renderer or stream kind, or "empty".</summary>
    private static EntitySummaryDto ToEntitySummary(EntityRecord entity) => new()
    {
        Id = (uint)entity.Id,
        Name = entity.Name,
        Visible = Find(entity, Component.ItemKind.Visibility)?.Visibility?.Visible ?? true,
        Type = (entity.Components ?? [])
            .Select(c => c.Kind)
            .Where(k => k is Component.ItemKind.MeshRenderer or Component.ItemKind.DecalProjector or Component.ItemKind.TextRenderer
                or Component.ItemKind.StreamSource or Component.ItemKind.SpriteRenderer)
            .Select(k => JsonNamingPolicy.SnakeCaseLower.ConvertName(k.ToString()))
            .FirstOrDefault() ?? "empty",
        ParentId = Find(entity, Component.ItemKind.Transform)?.Transform?.ParentId ?? 0
    };

    private static ScriptAssetDto ToScriptAssetDto(ScriptAsset script) => new() { Id = script.Id, Name = script.Name, Content = script.Content };

    /// <summary>
    /// The "O" format writes CreatedAt as a round-trip ISO 8601 time.
    /// </summary>
    private static PrefabDto ToPrefabDto(Prefab prefab) => new()
    {
        Id = prefab.Id,
        Name = prefab.Name,
        EntityDataJson = prefab.EntityDataJson,
        CreatedAt = prefab.CreatedAt.ToString("O")
    };

    /// <summary>
    /// Properties carry string values here, so every override goes out typed String.
    /// </summary>
    private static ScriptEntryDto ToScriptEntryDto(ScriptEntry entry) => new()
    {
        ScriptId = entry.ScriptId,
        Name = entry.Name,
        Content = entry.Content,
        Enabled = entry.Enabled,
        VariableOverrides = entry.Properties.Select(p => new ScriptVariableOverrideDto
        {
            Name = p.Key,
            Value = new ScriptVariableValueDto { Type = ScriptVariableValueTypeDto.String, StringValue = p.Value }
        }).ToList()
    };

    /// <summary>The component tables and the DTOs name their fields alike, so each part maps by name.</summary>
    private static ComponentDto ToComponentDto(Component component) => new()
    {
        Kind = (byte)component.Kind,
        Transform = Map<TransformDto>(component.Transform),
        Visibility = Map<VisibilityDto>(component.Visibility),
        EditState = Map<EditStateDto>(component.EditState),
        Scripts = component.Script?.Scripts.Select(ToScriptEntryDto).ToList(),
        TextRenderer = Map<TextRendererDto>(component.TextRenderer),
        DecalProjector = Map<DecalProjectorDto>(component.DecalProjector),
        MeshRenderer = Map<MeshRendererDto>(component.MeshRenderer),
        StreamSource = Map<StreamSourceDto>(component.StreamSource),
        SpriteRenderer = Map<SpriteRendererDto>(component.SpriteRenderer)
    };

    /// <summary>
    /// A JSON round trip copies the properties whose names match; any others keep the DTO's
    /// defaults. A null table stays null.
    /// </summary>
    private static T? Map<T>(object? table) where T : class =>
        table is null ? null : JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(table));

    /// <summary>
    /// Any mode other than rotate or scale reports translate, and any space other than World
    /// reports local, so the strings always match what SetGizmoState accepts.
    /// </summary>
    private static GizmoStateDto ToGizmoDto(GizmoStateSnapshot state) => new()
    {
        Mode = state.Mode switch { GizmoModeChange.Rotate => "rotate", GizmoModeChange.Scale => "scale", _ => "translate" },
        CoordinateSpace = state.CoordinateSpace == GizmoSpaceChange.World ? "world" : "local"
    };

    private AssetListResultDto ListAssets(SceneAssetType type)
    {
        RequireFeature(SceneEditor);
        return new() { Assets = sceneManager.AssetManager.GetAssets(type).Select(ToAssetInfo).ToList() };
    }

    private static AssetInfoDto ToAssetInfo(SceneAsset asset) => new()
    {
        Name = asset.Name,
        Type = asset.Type.ToString().ToLowerInvariant(),
        Size = asset.Size,
        FolderPath = asset.FolderPath
    };

    /// <summary>
    /// The name is trimmed and case-insensitive, and singular and plural are both accepted: "
    /// Models " means Model.
    /// </summary>
    private static SceneAssetType ParseAssetType(string assetType) => assetType.Trim().ToLowerInvariant() switch
    {
        "decal" or "decals" => SceneAssetType.Decal,
        "font" or "fonts" => SceneAssetType.Font,
        "model" or "models" => SceneAssetType.Model,
        _ => throw RpcException.BadRequest($"Unknown asset type '{assetType}'.")
    };

    private static (string Name, string EntityDataJson) ParsePrefab(string prefabJson)
    {
        using var document = ParseJson(prefabJson);
        var root = document.RootElement;
        // The name must be a non-blank JSON string; any other kind counts as missing.
        string name = root.TryGetProperty("name", out var n) && n.ValueKind == JsonValueKind.String ? n.GetString()! : "";
        if (string.IsNullOrWhiteSpace(name))
            throw RpcException.BadRequest("A prefab needs a name.");
        // An entityDataJson string wins. Otherwise entityData of any JSON kind is kept as its raw
        // text.
        string data = root.TryGetProperty("entityDataJson", out var text) && text.ValueKind == JsonValueKind.String
            ? text.GetString()!
            : root.TryGetProperty("entityData", out var obj) ? obj.GetRawText() : throw RpcException.BadRequest("A prefab needs its entity data.");
        return (name, data);
    }

    /// <summary>
    /// Malformed JSON becomes 400 with the parser's message.
    /// </summary>
    private static JsonDocument ParseJson(string json)
    {
        try
        {
            return JsonDocument.Parse(json);
        }
        catch (JsonException ex)
        {
            throw RpcException.BadRequest(ex.Message);
        }
    }

    /// <summary>
    /// Bad base64 becomes 400 instead of a FormatException reaching the caller.
    /// </summary>
    private static byte[] DecodeBase64(string value)
    {
        try
        {
            return Convert.FromBase64String(value);
        }
        catch (FormatException)
        {
            throw RpcException.BadRequest("The data is not base64.");
        }
    }
}
