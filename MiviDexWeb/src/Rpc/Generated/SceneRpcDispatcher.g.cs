using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>Auto-generated RPC dispatcher for ISceneRpc.</summary>
    public sealed class SceneRpcDispatcher : IRpcDispatcher
    {
        private static readonly Dictionary<string, Type?> _parameterTypes = new Dictionary<string, Type?>
        {
            ["scene.list_scenes"] = null,
            ["scene.get_scene"] = typeof(GetScene_Args),
            ["scene.create_scene"] = typeof(CreateScene_Args),
            ["scene.delete_scene"] = typeof(DeleteScene_Args),
            ["scene.activate_scene"] = typeof(ActivateScene_Args),
            ["scene.deactivate_scene"] = typeof(DeactivateScene_Args),
            ["scene.set_edit_mode"] = typeof(SetEditMode_Args),
            ["scene.save_scene"] = typeof(SaveScene_Args),
            ["scene.get_gizmo_state"] = null,
            ["scene.set_gizmo_state"] = typeof(SetGizmoState_Args),
            ["scene.get_scene_editor_hud_layout"] = null,
            ["scene.set_scene_editor_viewport"] = typeof(SetSceneEditorViewport_Args),
            ["scene.add_entities"] = typeof(AddEntities_Args),
            ["scene.remove_entities"] = typeof(RemoveEntities_Args),
            ["scene.duplicate_entities"] = typeof(DuplicateEntities_Args),
            ["scene.set_selection"] = typeof(SetSelection_Args),
            ["scene.focus_entity"] = typeof(FocusEntity_Args),
            ["scene.rename_entity"] = typeof(RenameEntity_Args),
            ["scene.get_entity"] = typeof(GetEntity_Args),
            ["scene.get_components"] = typeof(GetComponents_Args),
            ["scene.set_component_batch"] = typeof(SetComponentBatch_Args),
            ["scene.set_component"] = typeof(SetComponent_Args),
            ["scene.remove_component"] = typeof(RemoveComponent_Args),
            ["scene.list_script_library"] = typeof(ListScriptLibrary_Args),
            ["scene.get_script_asset"] = typeof(GetScriptAsset_Args),
            ["scene.create_script_asset"] = typeof(CreateScriptAsset_Args),
            ["scene.update_script_asset"] = typeof(UpdateScriptAsset_Args),
            ["scene.delete_script_asset"] = typeof(DeleteScriptAsset_Args),
            ["scene.validate_script"] = typeof(ValidateScript_Args),
            ["scene.export_scene"] = typeof(ExportScene_Args),
            ["scene.import_scene"] = typeof(ImportScene_Args),
            ["scene.get_script_errors"] = null,
            ["scene.list_prefabs"] = typeof(ListPrefabs_Args),
            ["scene.save_prefab"] = typeof(SavePrefab_Args),
            ["scene.delete_prefab"] = typeof(DeletePrefab_Args),
            ["scene.update_prefab"] = typeof(UpdatePrefab_Args),
            ["scene.list_decals"] = null,
            ["scene.list_fonts"] = null,
            ["scene.list_models"] = null,
            ["scene.list_asset_folders"] = typeof(ListAssetFolders_Args),
            ["scene.create_asset_folder"] = typeof(CreateAssetFolder_Args),
            ["scene.delete_asset_folder"] = typeof(DeleteAssetFolder_Args),
            ["scene.get_model_animations"] = typeof(GetModelAnimations_Args),
            ["scene.get_decal_content"] = typeof(GetDecalContent_Args),
            ["scene.upload_decal"] = typeof(UploadDecal_Args),
            ["scene.upload_font"] = typeof(UploadFont_Args),
            ["scene.upload_model"] = typeof(UploadModel_Args),
            ["scene.get_font_catalog"] = null,
            ["scene.install_google_font"] = typeof(InstallGoogleFont_Args),
            ["scene.get_script_api"] = null,
            ["scene.get_script_ai_settings"] = null,
            ["scene.update_script_ai_settings"] = typeof(UpdateScriptAiSettings_Args),
            ["scene.check_script_ai_health"] = null,
            ["scene.complete_script"] = typeof(CompleteScript_Args),
            ["scene.start_script_agent"] = typeof(StartScriptAgent_Args),
            ["scene.get_script_agent_job"] = typeof(GetScriptAgentJob_Args),
            ["scene.cancel_script_agent"] = typeof(CancelScriptAgent_Args),
            ["scene.get_entity_scripts"] = typeof(GetEntityScripts_Args),
            ["scene.send_stream_offer"] = typeof(SendStreamOffer_Args),
            ["scene.create_whip_endpoint"] = typeof(CreateWhipEndpoint_Args),
            ["scene.start_whep"] = typeof(StartWhep_Args),
            ["scene.get_stream_status"] = typeof(GetStreamStatus_Args),
            ["scene.close_stream"] = typeof(CloseStream_Args),
            ["scene.subscribe_events"] = typeof(SubscribeEvents_Args),
        };

        public IReadOnlyDictionary<string, Type?> ParameterTypes => _parameterTypes;

        public static SceneRpcDispatcher Instance { get; } = new SceneRpcDispatcher();

        public async Task<object?> InvokeAsync(object implementation, string method, object? args)
        {
            var impl = (ISceneRpc)implementation;
            switch (method)
            {
                case "scene.list_scenes":
                {
                    var result = await impl.ListScenes();
                    return result;
                }

                case "scene.get_scene":
                {
                    if (args is not GetScene_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.get_scene' requires arguments of type 'GetScene_Args'");
                    var result = await impl.GetScene(typedArgs.SceneName);
                    return result;
                }

                case "scene.create_scene":
                {
                    if (args is not CreateScene_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.create_scene' requires arguments of type 'CreateScene_Args'");
                    var result = await impl.CreateScene(typedArgs.Name);
                    return result;
                }

                case "scene.delete_scene":
                {
                    if (args is not DeleteScene_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.delete_scene' requires arguments of type 'DeleteScene_Args'");
                    await impl.DeleteScene(typedArgs.SceneName, typedArgs.DeleteFiles);
                    return null;
                }

                case "scene.activate_scene":
                {
                    if (args is not ActivateScene_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.activate_scene' requires arguments of type 'ActivateScene_Args'");
                    await impl.ActivateScene(typedArgs.SceneName);
                    return null;
                }

                case "scene.deactivate_scene":
                {
                    if (args is not DeactivateScene_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.deactivate_scene' requires arguments of type 'DeactivateScene_Args'");
                    await impl.DeactivateScene(typedArgs.SceneName);
                    return null;
                }

                case "scene.set_edit_mode":
                {
                    if (args is not SetEditMode_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.set_edit_mode' requires arguments of type 'SetEditMode_Args'");
                    await impl.SetEditMode(typedArgs.SceneName, typedArgs.Enabled);
                    return null;
                }

                case "scene.save_scene":
                {
                    if (args is not SaveScene_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.save_scene' requires arguments of type 'SaveScene_Args'");
                    await impl.SaveScene(typedArgs.SceneName);
                    return null;
                }

                case "scene.get_gizmo_state":
                {
                    var result = await impl.GetGizmoState();
                    return result;
                }

                case "scene.set_gizmo_state":
                {
                    if (args is not SetGizmoState_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.set_gizmo_state' requires arguments of type 'SetGizmoState_Args'");
                    var result = await impl.SetGizmoState(typedArgs.Mode, typedArgs.CoordinateSpace);
                    return result;
                }

                case "scene.get_scene_editor_hud_layout":
                {
                    var result = await impl.GetSceneEditorHudLayout();
                    return result;
                }

                case "scene.set_scene_editor_viewport":
                {
                    if (args is not SetSceneEditorViewport_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.set_scene_editor_viewport' requires arguments of type 'SetSceneEditorViewport_Args'");
                    await impl.SetSceneEditorViewport(typedArgs.Enabled, typedArgs.Left, typedArgs.Top, typedArgs.Right, typedArgs.Bottom, typedArgs.VirtualEdgeScroll, typedArgs.SuppressNativeEdgeScroll, typedArgs.ReleaseCursor);
                    return null;
                }

                case "scene.add_entities":
                {
                    if (args is not AddEntities_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.add_entities' requires arguments of type 'AddEntities_Args'");
                    var result = await impl.AddEntities(typedArgs.SceneName, typedArgs.ComponentsJson);
                    return result;
                }

                case "scene.remove_entities":
                {
                    if (args is not RemoveEntities_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.remove_entities' requires arguments of type 'RemoveEntities_Args'");
                    await impl.RemoveEntities(typedArgs.SceneName, typedArgs.EntityIds);
                    return null;
                }

                case "scene.duplicate_entities":
                {
                    if (args is not DuplicateEntities_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.duplicate_entities' requires arguments of type 'DuplicateEntities_Args'");
                    var result = await impl.DuplicateEntities(typedArgs.SceneName, typedArgs.EntityIds);
                    return result;
                }

                case "scene.set_selection":
                {
                    if (args is not SetSelection_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.set_selection' requires arguments of type 'SetSelection_Args'");
                    await impl.SetSelection(typedArgs.SceneName, typedArgs.SelectedIds);
                    return null;
                }

                case "scene.focus_entity":
                {
                    if (args is not FocusEntity_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.focus_entity' requires arguments of type 'FocusEntity_Args'");
                    await impl.FocusEntity(typedArgs.SceneName, typedArgs.EntityId);
                    return null;
                }

                case "scene.rename_entity":
                {
                    if (args is not RenameEntity_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.rename_entity' requires arguments of type 'RenameEntity_Args'");
                    await impl.RenameEntity(typedArgs.SceneName, typedArgs.EntityId, typedArgs.Name);
                    return null;
                }

                case "scene.get_entity":
                {
                    if (args is not GetEntity_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.get_entity' requires arguments of type 'GetEntity_Args'");
                    var result = await impl.GetEntity(typedArgs.SceneName, typedArgs.EntityId);
                    return result;
                }

                case "scene.get_components":
                {
                    if (args is not GetComponents_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.get_components' requires arguments of type 'GetComponents_Args'");
                    var result = await impl.GetComponents(typedArgs.SceneName, typedArgs.EntityId, typedArgs.Kinds);
                    return result;
                }

                case "scene.set_component_batch":
                {
                    if (args is not SetComponentBatch_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.set_component_batch' requires arguments of type 'SetComponentBatch_Args'");
                    await impl.SetComponentBatch(typedArgs.SceneName, typedArgs.BatchDataB64);
                    return null;
                }

                case "scene.set_component":
                {
                    if (args is not SetComponent_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.set_component' requires arguments of type 'SetComponent_Args'");
                    await impl.SetComponent(typedArgs.SceneName, typedArgs.EntityId, typedArgs.ComponentDataB64);
                    return null;
                }

                case "scene.remove_component":
                {
                    if (args is not RemoveComponent_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.remove_component' requires arguments of type 'RemoveComponent_Args'");
                    await impl.RemoveComponent(typedArgs.SceneName, typedArgs.EntityId, typedArgs.Kind);
                    return null;
                }

                case "scene.list_script_library":
                {
                    if (args is not ListScriptLibrary_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.list_script_library' requires arguments of type 'ListScriptLibrary_Args'");
                    var result = await impl.ListScriptLibrary(typedArgs.SceneName);
                    return result;
                }

                case "scene.get_script_asset":
                {
                    if (args is not GetScriptAsset_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.get_script_asset' requires arguments of type 'GetScriptAsset_Args'");
                    var result = await impl.GetScriptAsset(typedArgs.SceneName, typedArgs.ScriptId);
                    return result;
                }

                case "scene.create_script_asset":
                {
                    if (args is not CreateScriptAsset_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.create_script_asset' requires arguments of type 'CreateScriptAsset_Args'");
                    var result = await impl.CreateScriptAsset(typedArgs.SceneName, typedArgs.Name, typedArgs.Content);
                    return result;
                }

                case "scene.update_script_asset":
                {
                    if (args is not UpdateScriptAsset_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.update_script_asset' requires arguments of type 'UpdateScriptAsset_Args'");
                    var result = await impl.UpdateScriptAsset(typedArgs.SceneName, typedArgs.ScriptId, typedArgs.Name, typedArgs.Content);
                    return result;
                }

                case "scene.delete_script_asset":
                {
                    if (args is not DeleteScriptAsset_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.delete_script_asset' requires arguments of type 'DeleteScriptAsset_Args'");
                    await impl.DeleteScriptAsset(typedArgs.SceneName, typedArgs.ScriptId);
                    return null;
                }

                case "scene.validate_script":
                {
                    if (args is not ValidateScript_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.validate_script' requires arguments of type 'ValidateScript_Args'");
                    var result = await impl.ValidateScript(typedArgs.Name, typedArgs.Content);
                    return result;
                }

                case "scene.export_scene":
                {
                    if (args is not ExportScene_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.export_scene' requires arguments of type 'ExportScene_Args'");
                    var result = await impl.ExportScene(typedArgs.SceneName);
                    return result;
                }

                case "scene.import_scene":
                {
                    if (args is not ImportScene_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.import_scene' requires arguments of type 'ImportScene_Args'");
                    var result = await impl.ImportScene(typedArgs.FileDataB64, typedArgs.Name);
                    return result;
                }

                case "scene.get_script_errors":
                {
                    var result = await impl.GetScriptErrors();
                    return result;
                }

                case "scene.list_prefabs":
                {
                    if (args is not ListPrefabs_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.list_prefabs' requires arguments of type 'ListPrefabs_Args'");
                    var result = await impl.ListPrefabs(typedArgs.SceneName);
                    return result;
                }

                case "scene.save_prefab":
                {
                    if (args is not SavePrefab_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.save_prefab' requires arguments of type 'SavePrefab_Args'");
                    var result = await impl.SavePrefab(typedArgs.SceneName, typedArgs.PrefabJson);
                    return result;
                }

                case "scene.delete_prefab":
                {
                    if (args is not DeletePrefab_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.delete_prefab' requires arguments of type 'DeletePrefab_Args'");
                    await impl.DeletePrefab(typedArgs.SceneName, typedArgs.PrefabId);
                    return null;
                }

                case "scene.update_prefab":
                {
                    if (args is not UpdatePrefab_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.update_prefab' requires arguments of type 'UpdatePrefab_Args'");
                    var result = await impl.UpdatePrefab(typedArgs.SceneName, typedArgs.PrefabId, typedArgs.PrefabJson);
                    return result;
                }

                case "scene.list_decals":
                {
                    var result = await impl.ListDecals();
                    return result;
                }

                case "scene.list_fonts":
                {
                    var result = await impl.ListFonts();
                    return result;
                }

                case "scene.list_models":
                {
                    var result = await impl.ListModels();
                    return result;
                }

                case "scene.list_asset_folders":
                {
                    if (args is not ListAssetFolders_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.list_asset_folders' requires arguments of type 'ListAssetFolders_Args'");
                    var result = await impl.ListAssetFolders(typedArgs.AssetType);
                    return result;
                }

                case "scene.create_asset_folder":
                {
                    if (args is not CreateAssetFolder_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.create_asset_folder' requires arguments of type 'CreateAssetFolder_Args'");
                    await impl.CreateAssetFolder(typedArgs.AssetType, typedArgs.FolderPath);
                    return null;
                }

                case "scene.delete_asset_folder":
                {
                    if (args is not DeleteAssetFolder_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.delete_asset_folder' requires arguments of type 'DeleteAssetFolder_Args'");
                    await impl.DeleteAssetFolder(typedArgs.AssetType, typedArgs.FolderPath);
                    return null;
                }

                case "scene.get_model_animations":
                {
                    if (args is not GetModelAnimations_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.get_model_animations' requires arguments of type 'GetModelAnimations_Args'");
                    var result = await impl.GetModelAnimations(typedArgs.Name);
                    return result;
                }

                case "scene.get_decal_content":
                {
                    if (args is not GetDecalContent_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.get_decal_content' requires arguments of type 'GetDecalContent_Args'");
                    var result = await impl.GetDecalContent(typedArgs.Name);
                    return result;
                }

                case "scene.upload_decal":
                {
                    if (args is not UploadDecal_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.upload_decal' requires arguments of type 'UploadDecal_Args'");
                    var result = await impl.UploadDecal(typedArgs.FileName, typedArgs.FileDataB64, typedArgs.FolderPath);
                    return result;
                }

                case "scene.upload_font":
                {
                    if (args is not UploadFont_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.upload_font' requires arguments of type 'UploadFont_Args'");
                    var result = await impl.UploadFont(typedArgs.FileName, typedArgs.FileDataB64, typedArgs.FontName, typedArgs.FolderPath);
                    return result;
                }

                case "scene.upload_model":
                {
                    if (args is not UploadModel_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.upload_model' requires arguments of type 'UploadModel_Args'");
                    var result = await impl.UploadModel(typedArgs.FileName, typedArgs.FileDataB64, typedArgs.FolderPath);
                    return result;
                }

                case "scene.get_font_catalog":
                {
                    var result = await impl.GetFontCatalog();
                    return result;
                }

                case "scene.install_google_font":
                {
                    if (args is not InstallGoogleFont_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.install_google_font' requires arguments of type 'InstallGoogleFont_Args'");
                    var result = await impl.InstallGoogleFont(typedArgs.Family, typedArgs.Variant);
                    return result;
                }

                case "scene.get_script_api":
                {
                    var result = await impl.GetScriptApi();
                    return result;
                }

                case "scene.get_script_ai_settings":
                {
                    var result = await impl.GetScriptAiSettings();
                    return result;
                }

                case "scene.update_script_ai_settings":
                {
                    if (args is not UpdateScriptAiSettings_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.update_script_ai_settings' requires arguments of type 'UpdateScriptAiSettings_Args'");
                    var result = await impl.UpdateScriptAiSettings(typedArgs.Settings);
                    return result;
                }

                case "scene.check_script_ai_health":
                {
                    var result = await impl.CheckScriptAiHealth();
                    return result;
                }

                case "scene.complete_script":
                {
                    if (args is not CompleteScript_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.complete_script' requires arguments of type 'CompleteScript_Args'");
                    var result = await impl.CompleteScript(typedArgs.Prefix, typedArgs.Suffix);
                    return result;
                }

                case "scene.start_script_agent":
                {
                    if (args is not StartScriptAgent_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.start_script_agent' requires arguments of type 'StartScriptAgent_Args'");
                    var result = await impl.StartScriptAgent(typedArgs.Request);
                    return result;
                }

                case "scene.get_script_agent_job":
                {
                    if (args is not GetScriptAgentJob_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.get_script_agent_job' requires arguments of type 'GetScriptAgentJob_Args'");
                    var result = await impl.GetScriptAgentJob(typedArgs.JobId);
                    return result;
                }

                case "scene.cancel_script_agent":
                {
                    if (args is not CancelScriptAgent_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.cancel_script_agent' requires arguments of type 'CancelScriptAgent_Args'");
                    await impl.CancelScriptAgent(typedArgs.JobId);
                    return null;
                }

                case "scene.get_entity_scripts":
                {
                    if (args is not GetEntityScripts_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.get_entity_scripts' requires arguments of type 'GetEntityScripts_Args'");
                    var result = await impl.GetEntityScripts(typedArgs.SceneName, typedArgs.EntityId);
                    return result;
                }

                case "scene.send_stream_offer":
                {
                    if (args is not SendStreamOffer_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.send_stream_offer' requires arguments of type 'SendStreamOffer_Args'");
                    var result = await impl.SendStreamOffer(typedArgs.AssetName, typedArgs.SdpOffer, typedArgs.IceServersJson);
                    return result;
                }

                case "scene.create_whip_endpoint":
                {
                    if (args is not CreateWhipEndpoint_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.create_whip_endpoint' requires arguments of type 'CreateWhipEndpoint_Args'");
                    var result = await impl.CreateWhipEndpoint(typedArgs.AssetName);
                    return result;
                }

                case "scene.start_whep":
                {
                    if (args is not StartWhep_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.start_whep' requires arguments of type 'StartWhep_Args'");
                    await impl.StartWhep(typedArgs.AssetName, typedArgs.EndpointUrl, typedArgs.BearerToken);
                    return null;
                }

                case "scene.get_stream_status":
                {
                    if (args is not GetStreamStatus_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.get_stream_status' requires arguments of type 'GetStreamStatus_Args'");
                    var result = await impl.GetStreamStatus(typedArgs.AssetName);
                    return result;
                }

                case "scene.close_stream":
                {
                    if (args is not CloseStream_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.close_stream' requires arguments of type 'CloseStream_Args'");
                    await impl.CloseStream(typedArgs.AssetName);
                    return null;
                }

                case "scene.subscribe_events":
                {
                    if (args is not SubscribeEvents_Args typedArgs)
                        throw RpcException.BadRequest("Method 'scene.subscribe_events' requires arguments of type 'SubscribeEvents_Args'");
                    return impl.SubscribeEvents(typedArgs.SceneName);
                }

                default: throw new InvalidOperationException("Unknown method: " + method);
            }
        }

        public bool IsSubscription(string method) => method switch
        {
            "scene.subscribe_events" => true,
            _ => false
        };
        public string? GetChannel(string method) => method switch
        {
            "scene.subscribe_events" => "scene.events",
            _ => null
        };
        public bool RequiresAuth(string method) => true;
    }
}
