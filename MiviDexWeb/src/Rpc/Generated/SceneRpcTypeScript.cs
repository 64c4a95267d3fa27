#pragma warning disable
namespace MiviDex.Web.Rpc.Generated
{
    public static class SceneRpcTypeScript
    {
        public const string Source = """

// Auto-generated RPC client for scene
// DO NOT EDIT — regenerate from C# interface ISceneRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@bluebottle/rpc';
import type { RpcSubscription } from '@bluebottle/rpc';

/** Opaque FlatBuffer type — raw bytes from the server. Use domain-specific deserializer. */
export type SceneEventWrapper = Uint8Array;

export enum ScriptVariableValueTypeDto {
  None = 0,
  Bool = 1,
  Int = 2,
  UInt = 3,
  Number = 4,
  String = 5,
  Vec3 = 6,
  Color = 7,
  Array = 8,
}

export interface AnimationStateDto {
  name: string;
  clip: string;
  speed: number;
  loop: boolean;
  positionX: number;
  positionY: number;
  group: string;
}

export interface AnimationTransitionDto {
  fromState: string;
  toState: string;
  condition: number;
  trigger: string;
  afterTime: number;
  blendDuration: number;
  priority: number;
}

export interface AssetContentResultDto {
  name: string;
  extension: string;
  contentB64: string;
}

export interface AssetFolderListResultDto {
  folders: (string | null)[];
}

export interface AssetInfoDto {
  name: string;
  type: string;
  size: bigint;
  folderPath: string;
}

export interface AssetListResultDto {
  assets: AssetInfoDto[];
}

export interface ColorValueDto {
  r: number;
  g: number;
  b: number;
  a: number;
}

export interface ComponentDto {
  kind: number;
  transform: TransformDto | null;
  visibility: VisibilityDto | null;
  editState: EditStateDto | null;
  scripts: ScriptEntryDto[] | null;
  textRenderer: TextRendererDto | null;
  decalProjector: DecalProjectorDto | null;
  meshRenderer: MeshRendererDto | null;
  streamSource: StreamSourceDto | null;
  spriteRenderer: SpriteRendererDto | null;
}

export interface DecalProjectorDto {
  textureAsset?: string | null;
  angleThreshold: number;
}

export interface EditStateDto {
  editMode: boolean;
  linkedToCursor: boolean;
}

export interface EntityComponentsResultDto {
  entityId: number;
  components: ComponentDto[];
}

export interface EntityIdsResultDto {
  entityIds: number[];
}

export interface EntityScriptsResultDto {
  scripts: ScriptEntryDto[];
}

export interface EntitySummaryDto {
  id: number;
  name?: string | null;
  visible: boolean;
  type: string;
  parentId: number;
}

export interface ExportResultDto {
  fileDataB64: string;
}

export interface FontCatalogEntryDto {
  name: string;
  source: string;
}

export interface FontCatalogResultDto {
  google: FontCatalogEntryDto[];
  uploaded: FontCatalogEntryDto[];
  system: FontCatalogEntryDto[];
}

export interface FontInstallResultDto {
  name: string;
  source: string;
}

export interface GizmoStateDto {
  mode: string;
  coordinateSpace: string;
}

export interface MeshRendererDto {
  modelAsset?: string | null;
  textureAsset?: string | null;
  animationName?: string | null;
  animationTime: number;
  animationSpeed: number;
  animationLoop: boolean;
  animationPlaying: boolean;
  stateMachineEnabled: boolean;
  entryState: string;
  animationStates: AnimationStateDto[];
  animationTransitions: AnimationTransitionDto[];
}

export interface ModelAnimationListDto {
  animations: (string | null)[];
}

export interface PrefabDto {
  id: string;
  name: string;
  entityDataJson: string;
  createdAt: string;
}

export interface PrefabListResultDto {
  prefabs: PrefabDto[];
}

export interface QuaternionDto {
  x: number;
  y: number;
  z: number;
  w: number;
}

export interface SceneDetailDto {
  sceneId: number;
  name: string;
  isActive: boolean;
  editable: boolean;
  zOrder: number;
  entityCount: number;
  entities: EntitySummaryDto[];
  scriptLibrary: ScriptAssetDto[];
}

export interface SceneEditorHudLayoutDto {
  available: boolean;
  minimapX: number;
  minimapY: number;
  minimapWidth: number;
  minimapHeight: number;
}

export interface SceneListResultDto {
  scenes: SceneSummaryDto[];
}

export interface SceneSummaryDto {
  sceneId: number;
  name: string;
  isActive: boolean;
  editable: boolean;
  zOrder: number;
  entityCount: number;
}

export interface ScriptAgentChangeDto {
  scriptId: string;
  scriptName: string;
  content: string;
}

export interface ScriptAgentInputDto {
  id: string;
  name: string;
  content: string;
}

export interface ScriptAgentJobDto {
  jobId: string;
  state: string;
  summary: string;
  error: string;
  changes: ScriptAgentChangeDto[];
}

export interface ScriptAgentRequestDto {
  sceneName: string;
  prompt: string;
  scripts: ScriptAgentInputDto[];
  model: string;
  reasoningEffort: string;
  approvalMode: string;
}

export interface ScriptAgentStartResultDto {
  jobId: string;
}

export interface ScriptAiHealthDto {
  agent: ScriptAiHealthPartDto;
  completion: ScriptAiHealthPartDto;
}

export interface ScriptAiHealthPartDto {
  ready: boolean;
  message: string;
}

export interface ScriptAiSettingsDto {
  agentEnabled: boolean;
  agentProvider: string;
  agentExecutable: string;
  agentModel: string;
  agentTimeoutSeconds: number;
  agentReadScene: boolean;
  agentReadAssets: boolean;
  agentReadConsole: boolean;
  agentWriteScripts: boolean;
  agentWriteEntities: boolean;
  agentWriteComponents: boolean;
  agentSaveScene: boolean;
  completionEnabled: boolean;
  completionEndpoint: string;
  completionModel: string;
}

export interface ScriptApiResultDto {
  apiJson: string;
}

export interface ScriptAssetDto {
  id: string;
  name: string;
  content: string;
  variables: ScriptVariableDto[];
}

export interface ScriptCompletionResultDto {
  completion: string;
}

export interface ScriptEntryDto {
  scriptId?: string | null;
  name: string;
  content?: string | null;
  enabled: boolean;
  variableOverrides: ScriptVariableOverrideDto[];
}

export interface ScriptErrorDto {
  scriptName: string;
  message: string;
  lineNumber: number;
}

export interface ScriptErrorListResultDto {
  errors: ScriptErrorDto[];
}

export interface ScriptLibraryResultDto {
  assets: ScriptAssetDto[];
}

export interface ScriptValidationResultDto {
  valid: boolean;
  message: string;
  lineNumber: number;
}

export interface ScriptVariableArrayItemDto {
  type: ScriptVariableValueTypeDto;
  boolValue: boolean;
  intValue: bigint;
  uIntValue: bigint;
  numberValue: number;
  stringValue?: string | null;
  vec3Value: Vec3Dto | null;
  colorValue: ColorValueDto | null;
}

export interface ScriptVariableDto {
  name: string;
  defaultValue: ScriptVariableValueDto;
  enumType?: string | null;
  enumOptions: ScriptVariableEnumOptionDto[];
}

export interface ScriptVariableEnumOptionDto {
  name: string;
  value: bigint;
}

export interface ScriptVariableOverrideDto {
  name: string;
  value: ScriptVariableValueDto;
}

export interface ScriptVariableValueDto {
  type: ScriptVariableValueTypeDto;
  boolValue: boolean;
  intValue: bigint;
  uIntValue: bigint;
  numberValue: number;
  stringValue?: string | null;
  vec3Value: Vec3Dto | null;
  colorValue: ColorValueDto | null;
  arrayElementType: ScriptVariableValueTypeDto;
  arrayValues: ScriptVariableArrayItemDto[];
}

export interface SpriteRendererDto {
  textureAsset?: string | null;
  tintR: number;
  tintG: number;
  tintB: number;
  tintA: number;
  width: number;
  height: number;
  billboard: boolean;
}

export interface StreamEndpointDto {
  url: string;
}

export interface StreamOfferResultDto {
  sdpAnswer: string;
}

export interface StreamSourceDto {
  streamName: string;
  format: string;
  autoStart: boolean;
}

export interface StreamStatusDto {
  state: string;
  codec: string;
  width: number;
  height: number;
  lastFrameUnixMs: bigint;
  error?: string | null;
}

export interface TextRendererDto {
  text: string;
  fontName: string;
  colorR: number;
  colorG: number;
  colorB: number;
  colorA: number;
}

export interface TransformDto {
  position: Vec3Dto;
  rotation: QuaternionDto;
  scale: Vec3Dto;
  parentId?: number;
}

export interface Vec3Dto {
  x: number;
  y: number;
  z: number;
}

export interface VisibilityDto {
  visible: boolean;
  opacity: number;
}

function decodeAnimationStateDto(r: FlatBufferReader): AnimationStateDto {
  return {
    name: r.readString(0) ?? '',
    clip: r.readString(1) ?? '',
    speed: r.readFloat(2),
    loop: r.readBool(3),
    positionX: r.readFloat(4),
    positionY: r.readFloat(5),
    group: r.readString(6) ?? '',
  };
}

function decodeAnimationTransitionDto(r: FlatBufferReader): AnimationTransitionDto {
  return {
    fromState: r.readString(0) ?? '',
    toState: r.readString(1) ?? '',
    condition: r.readByte(2),
    trigger: r.readString(3) ?? '',
    afterTime: r.readFloat(4),
    blendDuration: r.readFloat(5),
    priority: r.readInt(6),
  };
}

function decodeAssetContentResultDto(r: FlatBufferReader): AssetContentResultDto {
  return {
    name: r.readString(0) ?? '',
    extension: r.readString(1) ?? '',
    contentB64: r.readString(2) ?? '',
  };
}

function decodeAssetFolderListResultDto(r: FlatBufferReader): AssetFolderListResultDto {
  return {
    folders: r.readStringVector(0) ?? [],
  };
}

function decodeAssetInfoDto(r: FlatBufferReader): AssetInfoDto {
  return {
    name: r.readString(0) ?? '',
    type: r.readString(1) ?? '',
    size: r.readLong(2),
    folderPath: r.readString(3) ?? '',
  };
}

function decodeAssetListResultDto(r: FlatBufferReader): AssetListResultDto {
  return {
    assets: r.readTableVector(0, decodeAssetInfoDto) ?? [],
  };
}

function decodeColorValueDto(r: FlatBufferReader): ColorValueDto {
  return {
    r: r.readFloat(0),
    g: r.readFloat(1),
    b: r.readFloat(2),
    a: r.readFloat(3),
  };
}

function decodeComponentDto(r: FlatBufferReader): ComponentDto {
  return {
    kind: r.readByte(0),
    transform: r.readTable(1, decodeTransformDto),
    visibility: r.readTable(2, decodeVisibilityDto),
    editState: r.readTable(3, decodeEditStateDto),
    scripts: r.readTableVector(4, decodeScriptEntryDto) ?? [],
    textRenderer: r.readTable(5, decodeTextRendererDto),
    decalProjector: r.readTable(6, decodeDecalProjectorDto),
    meshRenderer: r.readTable(7, decodeMeshRendererDto),
    streamSource: r.readTable(8, decodeStreamSourceDto),
    spriteRenderer: r.readTable(9, decodeSpriteRendererDto),
  };
}

function decodeDecalProjectorDto(r: FlatBufferReader): DecalProjectorDto {
  return {
    textureAsset: r.readString(0),
    angleThreshold: r.readFloat(1),
  };
}

function decodeEditStateDto(r: FlatBufferReader): EditStateDto {
  return {
    editMode: r.readBool(0),
    linkedToCursor: r.readBool(1),
  };
}

function decodeEntityComponentsResultDto(r: FlatBufferReader): EntityComponentsResultDto {
  return {
    entityId: r.readUInt(0),
    components: r.readTableVector(1, decodeComponentDto) ?? [],
  };
}

function decodeEntityIdsResultDto(r: FlatBufferReader): EntityIdsResultDto {
  return {
    entityIds: r.readUIntVector(0) ?? [],
  };
}

function decodeEntityScriptsResultDto(r: FlatBufferReader): EntityScriptsResultDto {
  return {
    scripts: r.readTableVector(0, decodeScriptEntryDto) ?? [],
  };
}

function decodeEntitySummaryDto(r: FlatBufferReader): EntitySummaryDto {
  return {
    id: r.readUInt(0),
    name: r.readString(1),
    visible: r.readBool(2),
    type: r.readString(3) ?? '',
    parentId: r.readUInt(4),
  };
}

function decodeExportResultDto(r: FlatBufferReader): ExportResultDto {
  return {
    fileDataB64: r.readString(0) ?? '',
  };
}

function decodeFontCatalogEntryDto(r: FlatBufferReader): FontCatalogEntryDto {
  return {
    name: r.readString(0) ?? '',
    source: r.readString(1) ?? '',
  };
}

function decodeFontCatalogResultDto(r: FlatBufferReader): FontCatalogResultDto {
  return {
    google: r.readTableVector(0, decodeFontCatalogEntryDto) ?? [],
    uploaded: r.readTableVector(1, decodeFontCatalogEntryDto) ?? [],
    system: r.readTableVector(2, decodeFontCatalogEntryDto) ?? [],
  };
}

function decodeFontInstallResultDto(r: FlatBufferReader): FontInstallResultDto {
  return {
    name: r.readString(0) ?? '',
    source: r.readString(1) ?? '',
  };
}

function decodeGizmoStateDto(r: FlatBufferReader): GizmoStateDto {
  return {
    mode: r.readString(0) ?? '',
    coordinateSpace: r.readString(1) ?? '',
  };
}

function decodeMeshRendererDto(r: FlatBufferReader): MeshRendererDto {
  return {
    modelAsset: r.readString(0),
    textureAsset: r.readString(1),
    animationName: r.readString(2),
    animationTime: r.readFloat(3),
    animationSpeed: r.readFloat(4),
    animationLoop: r.readBool(5),
    animationPlaying: r.readBool(6),
    stateMachineEnabled: r.readBool(7),
    entryState: r.readString(8) ?? '',
    animationStates: r.readTableVector(9, decodeAnimationStateDto) ?? [],
    animationTransitions: r.readTableVector(10, decodeAnimationTransitionDto) ?? [],
  };
}

function decodeModelAnimationListDto(r: FlatBufferReader): ModelAnimationListDto {
  return {
    animations: r.readStringVector(0) ?? [],
  };
}

function decodePrefabDto(r: FlatBufferReader): PrefabDto {
  return {
    id: r.readString(0) ?? '',
    name: r.readString(1) ?? '',
    entityDataJson: r.readString(2) ?? '',
    createdAt: r.readString(3) ?? '',
  };
}

function decodePrefabListResultDto(r: FlatBufferReader): PrefabListResultDto {
  return {
    prefabs: r.readTableVector(0, decodePrefabDto) ?? [],
  };
}

function decodeQuaternionDto(r: FlatBufferReader): QuaternionDto {
  return {
    x: r.readFloat(0),
    y: r.readFloat(1),
    z: r.readFloat(2),
    w: r.readFloat(3),
  };
}

function decodeSceneDetailDto(r: FlatBufferReader): SceneDetailDto {
  return {
    sceneId: r.readUInt(0),
    name: r.readString(1) ?? '',
    isActive: r.readBool(2),
    editable: r.readBool(3),
    zOrder: r.readInt(4),
    entityCount: r.readInt(5),
    entities: r.readTableVector(6, decodeEntitySummaryDto) ?? [],
    scriptLibrary: r.readTableVector(7, decodeScriptAssetDto) ?? [],
  };
}

function decodeSceneEditorHudLayoutDto(r: FlatBufferReader): SceneEditorHudLayoutDto {
  return {
    available: r.readBool(0),
    minimapX: r.readFloat(1),
    minimapY: r.readFloat(2),
    minimapWidth: r.readFloat(3),
    minimapHeight: r.readFloat(4),
  };
}

function decodeSceneListResultDto(r: FlatBufferReader): SceneListResultDto {
  return {
    scenes: r.readTableVector(0, decodeSceneSummaryDto) ?? [],
  };
}

function decodeSceneSummaryDto(r: FlatBufferReader): SceneSummaryDto {
  return {
    sceneId: r.readUInt(0),
    name: r.readString(1) ?? '',
    isActive: r.readBool(2),
    editable: r.readBool(3),
    zOrder: r.readInt(4),
    entityCount: r.readInt(5),
  };
}

function decodeScriptAgentChangeDto(r: FlatBufferReader): ScriptAgentChangeDto {
  return {
    scriptId: r.readString(0) ?? '',
    scriptName: r.readString(1) ?? '',
    content: r.readString(2) ?? '',
  };
}

function decodeScriptAgentInputDto(r: FlatBufferReader): ScriptAgentInputDto {
  return {
    id: r.readString(0) ?? '',
    name: r.readString(1) ?? '',
    content: r.readString(2) ?? '',
  };
}

function decodeScriptAgentJobDto(r: FlatBufferReader): ScriptAgentJobDto {
  return {
    jobId: r.readString(0) ?? '',
    state: r.readString(1) ?? '',
    summary: r.readString(2) ?? '',
    error: r.readString(3) ?? '',
    changes: r.readTableVector(4, decodeScriptAgentChangeDto) ?? [],
  };
}

function decodeScriptAgentRequestDto(r: FlatBufferReader): ScriptAgentRequestDto {
  return {
    sceneName: r.readString(0) ?? '',
    prompt: r.readString(1) ?? '',
    scripts: r.readTableVector(2, decodeScriptAgentInputDto) ?? [],
    model: r.readString(3) ?? '',
    reasoningEffort: r.readString(4) ?? '',
    approvalMode: r.readString(5) ?? '',
  };
}

function decodeScriptAgentStartResultDto(r: FlatBufferReader): ScriptAgentStartResultDto {
  return {
    jobId: r.readString(0) ?? '',
  };
}

function decodeScriptAiHealthDto(r: FlatBufferReader): ScriptAiHealthDto {
  return {
    agent: r.readTable(0, decodeScriptAiHealthPartDto)!,
    completion: r.readTable(1, decodeScriptAiHealthPartDto)!,
  };
}

function decodeScriptAiHealthPartDto(r: FlatBufferReader): ScriptAiHealthPartDto {
  return {
    ready: r.readBool(0),
    message: r.readString(1) ?? '',
  };
}

function decodeScriptAiSettingsDto(r: FlatBufferReader): ScriptAiSettingsDto {
  return {
    agentEnabled: r.readBool(0),
    agentProvider: r.readString(1) ?? '',
    agentExecutable: r.readString(2) ?? '',
    agentModel: r.readString(3) ?? '',
    agentTimeoutSeconds: r.readInt(4),
    agentReadScene: r.readBool(5),
    agentReadAssets: r.readBool(6),
    agentReadConsole: r.readBool(7),
    agentWriteScripts: r.readBool(8),
    agentWriteEntities: r.readBool(9),
    agentWriteComponents: r.readBool(10),
    agentSaveScene: r.readBool(11),
    completionEnabled: r.readBool(12),
    completionEndpoint: r.readString(13) ?? '',
    completionModel: r.readString(14) ?? '',
  };
}

function decodeScriptApiResultDto(r: FlatBufferReader): ScriptApiResultDto {
  return {
    apiJson: r.readString(0) ?? '',
  };
}

function decodeScriptAssetDto(r: FlatBufferReader): ScriptAssetDto {
  return {
    id: r.readString(0) ?? '',
    name: r.readString(1) ?? '',
    content: r.readString(2) ?? '',
    variables: r.readTableVector(3, decodeScriptVariableDto) ?? [],
  };
}

function decodeScriptCompletionResultDto(r: FlatBufferReader): ScriptCompletionResultDto {
  return {
    completion: r.readString(0) ?? '',
  };
}

function decodeScriptEntryDto(r: FlatBufferReader): ScriptEntryDto {
  return {
    scriptId: r.readString(0),
    name: r.readString(1) ?? '',
    content: r.readString(2),
    enabled: r.readBool(3),
    variableOverrides: r.readTableVector(4, decodeScriptVariableOverrideDto) ?? [],
  };
}

function decodeScriptErrorDto(r: FlatBufferReader): ScriptErrorDto {
  return {
    scriptName: r.readString(0) ?? '',
    message: r.readString(1) ?? '',
    lineNumber: r.readInt(2),
  };
}

function decodeScriptErrorListResultDto(r: FlatBufferReader): ScriptErrorListResultDto {
  return {
    errors: r.readTableVector(0, decodeScriptErrorDto) ?? [],
  };
}

function decodeScriptLibraryResultDto(r: FlatBufferReader): ScriptLibraryResultDto {
  return {
    assets: r.readTableVector(0, decodeScriptAssetDto) ?? [],
  };
}

function decodeScriptValidationResultDto(r: FlatBufferReader): ScriptValidationResultDto {
  return {
    valid: r.readBool(0),
    message: r.readString(1) ?? '',
    lineNumber: r.readInt(2),
  };
}

function decodeScriptVariableArrayItemDto(r: FlatBufferReader): ScriptVariableArrayItemDto {
  return {
    type: r.readInt(0) as ScriptVariableValueTypeDto,
    boolValue: r.readBool(1),
    intValue: r.readLong(2),
    uIntValue: r.readULong(3),
    numberValue: r.readDouble(4),
    stringValue: r.readString(5),
    vec3Value: r.readTable(6, decodeVec3Dto),
    colorValue: r.readTable(7, decodeColorValueDto),
  };
}

function decodeScriptVariableDto(r: FlatBufferReader): ScriptVariableDto {
  return {
    name: r.readString(0) ?? '',
    defaultValue: r.readTable(1, decodeScriptVariableValueDto)!,
    enumType: r.readString(2),
    enumOptions: r.readTableVector(3, decodeScriptVariableEnumOptionDto) ?? [],
  };
}

function decodeScriptVariableEnumOptionDto(r: FlatBufferReader): ScriptVariableEnumOptionDto {
  return {
    name: r.readString(0) ?? '',
    value: r.readLong(1),
  };
}

function decodeScriptVariableOverrideDto(r: FlatBufferReader): ScriptVariableOverrideDto {
  return {
    name: r.readString(0) ?? '',
    value: r.readTable(1, decodeScriptVariableValueDto)!,
  };
}

function decodeScriptVariableValueDto(r: FlatBufferReader): ScriptVariableValueDto {
  return {
    type: r.readInt(0) as ScriptVariableValueTypeDto,
    boolValue: r.readBool(1),
    intValue: r.readLong(2),
    uIntValue: r.readULong(3),
    numberValue: r.readDouble(4),
    stringValue: r.readString(5),
    vec3Value: r.readTable(6, decodeVec3Dto),
    colorValue: r.readTable(7, decodeColorValueDto),
    arrayElementType: r.readInt(8) as ScriptVariableValueTypeDto,
    arrayValues: r.readTableVector(9, decodeScriptVariableArrayItemDto) ?? [],
  };
}

function decodeSpriteRendererDto(r: FlatBufferReader): SpriteRendererDto {
  return {
    textureAsset: r.readString(0),
    tintR: r.readByte(1),
    tintG: r.readByte(2),
    tintB: r.readByte(3),
    tintA: r.readByte(4),
    width: r.readFloat(5),
    height: r.readFloat(6),
    billboard: r.readBool(7),
  };
}

function decodeStreamEndpointDto(r: FlatBufferReader): StreamEndpointDto {
  return {
    url: r.readString(0) ?? '',
  };
}

function decodeStreamOfferResultDto(r: FlatBufferReader): StreamOfferResultDto {
  return {
    sdpAnswer: r.readString(0) ?? '',
  };
}

function decodeStreamSourceDto(r: FlatBufferReader): StreamSourceDto {
  return {
    streamName: r.readString(0) ?? '',
    format: r.readString(1) ?? '',
    autoStart: r.readBool(2),
  };
}

function decodeStreamStatusDto(r: FlatBufferReader): StreamStatusDto {
  return {
    state: r.readString(0) ?? '',
    codec: r.readString(1) ?? '',
    width: r.readUInt(2),
    height: r.readUInt(3),
    lastFrameUnixMs: r.readULong(4),
    error: r.readString(5),
  };
}

function decodeTextRendererDto(r: FlatBufferReader): TextRendererDto {
  return {
    text: r.readString(0) ?? '',
    fontName: r.readString(1) ?? '',
    colorR: r.readByte(2),
    colorG: r.readByte(3),
    colorB: r.readByte(4),
    colorA: r.readByte(5),
  };
}

function decodeTransformDto(r: FlatBufferReader): TransformDto {
  return {
    position: r.readTable(0, decodeVec3Dto)!,
    rotation: r.readTable(1, decodeQuaternionDto)!,
    scale: r.readTable(2, decodeVec3Dto)!,
    parentId: r.readUInt(3),
  };
}

function decodeVec3Dto(r: FlatBufferReader): Vec3Dto {
  return {
    x: r.readFloat(0),
    y: r.readFloat(1),
    z: r.readFloat(2),
  };
}

function decodeVisibilityDto(r: FlatBufferReader): VisibilityDto {
  return {
    visible: r.readBool(0),
    opacity: r.readFloat(1),
  };
}

function buildAnimationStateDto_Args(v: AnimationStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  writer.writeString(1, v.clip);
  writer.writeFloat(2, v.speed);
  writer.writeBool(3, v.loop);
  writer.writeFloat(4, v.positionX);
  writer.writeFloat(5, v.positionY);
  writer.writeString(6, v.group);
  return writer.finish(7);
}

function buildAnimationTransitionDto_Args(v: AnimationTransitionDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.fromState);
  writer.writeString(1, v.toState);
  writer.writeByte(2, v.condition);
  writer.writeString(3, v.trigger);
  writer.writeFloat(4, v.afterTime);
  writer.writeFloat(5, v.blendDuration);
  writer.writeInt(6, v.priority);
  return writer.finish(7);
}

function buildAssetContentResultDto_Args(v: AssetContentResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  writer.writeString(1, v.extension);
  writer.writeString(2, v.contentB64);
  return writer.finish(3);
}

function buildAssetFolderListResultDto_Args(v: AssetFolderListResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeStringVector(0, v.folders);
  return writer.finish(1);
}

function buildAssetInfoDto_Args(v: AssetInfoDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  writer.writeString(1, v.type);
  writer.writeLong(2, v.size);
  writer.writeString(3, v.folderPath);
  return writer.finish(4);
}

function buildAssetListResultDto_Args(v: AssetListResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.assets.map((e: any) => buildAssetInfoDto_Args(e)));
  return writer.finish(1);
}

function buildColorValueDto_Args(v: ColorValueDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeFloat(0, v.r);
  writer.writeFloat(1, v.g);
  writer.writeFloat(2, v.b);
  writer.writeFloat(3, v.a);
  return writer.finish(4);
}

function buildComponentDto_Args(v: ComponentDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeByte(0, v.kind);
  if (v.transform) writer.writeTable(1, buildTransformDto_Args(v.transform));
  if (v.visibility) writer.writeTable(2, buildVisibilityDto_Args(v.visibility));
  if (v.editState) writer.writeTable(3, buildEditStateDto_Args(v.editState));
  if (v.scripts) writer.writeTableVector(4, v.scripts.map((e: any) => buildScriptEntryDto_Args(e)));
  if (v.textRenderer) writer.writeTable(5, buildTextRendererDto_Args(v.textRenderer));
  if (v.decalProjector) writer.writeTable(6, buildDecalProjectorDto_Args(v.decalProjector));
  if (v.meshRenderer) writer.writeTable(7, buildMeshRendererDto_Args(v.meshRenderer));
  if (v.streamSource) writer.writeTable(8, buildStreamSourceDto_Args(v.streamSource));
  if (v.spriteRenderer) writer.writeTable(9, buildSpriteRendererDto_Args(v.spriteRenderer));
  return writer.finish(10);
}

function buildDecalProjectorDto_Args(v: DecalProjectorDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.textureAsset);
  writer.writeFloat(1, v.angleThreshold);
  return writer.finish(2);
}

function buildEditStateDto_Args(v: EditStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.editMode);
  writer.writeBool(1, v.linkedToCursor);
  return writer.finish(2);
}

function buildEntityComponentsResultDto_Args(v: EntityComponentsResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.entityId);
  writer.writeTableVector(1, v.components.map((e: any) => buildComponentDto_Args(e)));
  return writer.finish(2);
}

function buildEntityIdsResultDto_Args(v: EntityIdsResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeScalarVector(0, v.entityIds, 4);
  return writer.finish(1);
}

function buildEntityScriptsResultDto_Args(v: EntityScriptsResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.scripts.map((e: any) => buildScriptEntryDto_Args(e)));
  return writer.finish(1);
}

function buildEntitySummaryDto_Args(v: EntitySummaryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.id);
  writer.writeString(1, v.name);
  writer.writeBool(2, v.visible);
  writer.writeString(3, v.type);
  writer.writeUInt(4, v.parentId);
  return writer.finish(5);
}

function buildExportResultDto_Args(v: ExportResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.fileDataB64);
  return writer.finish(1);
}

function buildFontCatalogEntryDto_Args(v: FontCatalogEntryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  writer.writeString(1, v.source);
  return writer.finish(2);
}

function buildFontCatalogResultDto_Args(v: FontCatalogResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.google.map((e: any) => buildFontCatalogEntryDto_Args(e)));
  writer.writeTableVector(1, v.uploaded.map((e: any) => buildFontCatalogEntryDto_Args(e)));
  writer.writeTableVector(2, v.system.map((e: any) => buildFontCatalogEntryDto_Args(e)));
  return writer.finish(3);
}

function buildFontInstallResultDto_Args(v: FontInstallResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  writer.writeString(1, v.source);
  return writer.finish(2);
}

function buildGizmoStateDto_Args(v: GizmoStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.mode);
  writer.writeString(1, v.coordinateSpace);
  return writer.finish(2);
}

function buildMeshRendererDto_Args(v: MeshRendererDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.modelAsset);
  writer.writeString(1, v.textureAsset);
  writer.writeString(2, v.animationName);
  writer.writeFloat(3, v.animationTime);
  writer.writeFloat(4, v.animationSpeed);
  writer.writeBool(5, v.animationLoop);
  writer.writeBool(6, v.animationPlaying);
  writer.writeBool(7, v.stateMachineEnabled);
  writer.writeString(8, v.entryState);
  writer.writeTableVector(9, v.animationStates.map((e: any) => buildAnimationStateDto_Args(e)));
  writer.writeTableVector(10, v.animationTransitions.map((e: any) => buildAnimationTransitionDto_Args(e)));
  return writer.finish(11);
}

function buildModelAnimationListDto_Args(v: ModelAnimationListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeStringVector(0, v.animations);
  return writer.finish(1);
}

function buildPrefabDto_Args(v: PrefabDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  writer.writeString(1, v.name);
  writer.writeString(2, v.entityDataJson);
  writer.writeString(3, v.createdAt);
  return writer.finish(4);
}

function buildPrefabListResultDto_Args(v: PrefabListResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.prefabs.map((e: any) => buildPrefabDto_Args(e)));
  return writer.finish(1);
}

function buildQuaternionDto_Args(v: QuaternionDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeFloat(0, v.x);
  writer.writeFloat(1, v.y);
  writer.writeFloat(2, v.z);
  writer.writeFloat(3, v.w);
  return writer.finish(4);
}

function buildSceneDetailDto_Args(v: SceneDetailDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.sceneId);
  writer.writeString(1, v.name);
  writer.writeBool(2, v.isActive);
  writer.writeBool(3, v.editable);
  writer.writeInt(4, v.zOrder);
  writer.writeInt(5, v.entityCount);
  writer.writeTableVector(6, v.entities.map((e: any) => buildEntitySummaryDto_Args(e)));
  writer.writeTableVector(7, v.scriptLibrary.map((e: any) => buildScriptAssetDto_Args(e)));
  return writer.finish(8);
}

function buildSceneEditorHudLayoutDto_Args(v: SceneEditorHudLayoutDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.available);
  writer.writeFloat(1, v.minimapX);
  writer.writeFloat(2, v.minimapY);
  writer.writeFloat(3, v.minimapWidth);
  writer.writeFloat(4, v.minimapHeight);
  return writer.finish(5);
}

function buildSceneListResultDto_Args(v: SceneListResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.scenes.map((e: any) => buildSceneSummaryDto_Args(e)));
  return writer.finish(1);
}

function buildSceneSummaryDto_Args(v: SceneSummaryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.sceneId);
  writer.writeString(1, v.name);
  writer.writeBool(2, v.isActive);
  writer.writeBool(3, v.editable);
  writer.writeInt(4, v.zOrder);
  writer.writeInt(5, v.entityCount);
  return writer.finish(6);
}

function buildScriptAgentChangeDto_Args(v: ScriptAgentChangeDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.scriptId);
  writer.writeString(1, v.scriptName);
  writer.writeString(2, v.content);
  return writer.finish(3);
}

function buildScriptAgentInputDto_Args(v: ScriptAgentInputDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  writer.writeString(1, v.name);
  writer.writeString(2, v.content);
  return writer.finish(3);
}

function buildScriptAgentJobDto_Args(v: ScriptAgentJobDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.jobId);
  writer.writeString(1, v.state);
  writer.writeString(2, v.summary);
  writer.writeString(3, v.error);
  writer.writeTableVector(4, v.changes.map((e: any) => buildScriptAgentChangeDto_Args(e)));
  return writer.finish(5);
}

function buildScriptAgentRequestDto_Args(v: ScriptAgentRequestDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeString(1, v.prompt);
  writer.writeTableVector(2, v.scripts.map((e: any) => buildScriptAgentInputDto_Args(e)));
  writer.writeString(3, v.model);
  writer.writeString(4, v.reasoningEffort);
  writer.writeString(5, v.approvalMode);
  return writer.finish(6);
}

function buildScriptAgentStartResultDto_Args(v: ScriptAgentStartResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.jobId);
  return writer.finish(1);
}

function buildScriptAiHealthDto_Args(v: ScriptAiHealthDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildScriptAiHealthPartDto_Args(v.agent));
  writer.writeTable(1, buildScriptAiHealthPartDto_Args(v.completion));
  return writer.finish(2);
}

function buildScriptAiHealthPartDto_Args(v: ScriptAiHealthPartDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.ready);
  writer.writeString(1, v.message);
  return writer.finish(2);
}

function buildScriptAiSettingsDto_Args(v: ScriptAiSettingsDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.agentEnabled);
  writer.writeString(1, v.agentProvider);
  writer.writeString(2, v.agentExecutable);
  writer.writeString(3, v.agentModel);
  writer.writeInt(4, v.agentTimeoutSeconds);
  writer.writeBool(5, v.agentReadScene);
  writer.writeBool(6, v.agentReadAssets);
  writer.writeBool(7, v.agentReadConsole);
  writer.writeBool(8, v.agentWriteScripts);
  writer.writeBool(9, v.agentWriteEntities);
  writer.writeBool(10, v.agentWriteComponents);
  writer.writeBool(11, v.agentSaveScene);
  writer.writeBool(12, v.completionEnabled);
  writer.writeString(13, v.completionEndpoint);
  writer.writeString(14, v.completionModel);
  return writer.finish(15);
}

function buildScriptApiResultDto_Args(v: ScriptApiResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.apiJson);
  return writer.finish(1);
}

function buildScriptAssetDto_Args(v: ScriptAssetDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  writer.writeString(1, v.name);
  writer.writeString(2, v.content);
  writer.writeTableVector(3, v.variables.map((e: any) => buildScriptVariableDto_Args(e)));
  return writer.finish(4);
}

function buildScriptCompletionResultDto_Args(v: ScriptCompletionResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.completion);
  return writer.finish(1);
}

function buildScriptEntryDto_Args(v: ScriptEntryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.scriptId);
  writer.writeString(1, v.name);
  writer.writeString(2, v.content);
  writer.writeBool(3, v.enabled);
  writer.writeTableVector(4, v.variableOverrides.map((e: any) => buildScriptVariableOverrideDto_Args(e)));
  return writer.finish(5);
}

function buildScriptErrorDto_Args(v: ScriptErrorDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.scriptName);
  writer.writeString(1, v.message);
  writer.writeInt(2, v.lineNumber);
  return writer.finish(3);
}

function buildScriptErrorListResultDto_Args(v: ScriptErrorListResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.errors.map((e: any) => buildScriptErrorDto_Args(e)));
  return writer.finish(1);
}

function buildScriptLibraryResultDto_Args(v: ScriptLibraryResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.assets.map((e: any) => buildScriptAssetDto_Args(e)));
  return writer.finish(1);
}

function buildScriptValidationResultDto_Args(v: ScriptValidationResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.valid);
  writer.writeString(1, v.message);
  writer.writeInt(2, v.lineNumber);
  return writer.finish(3);
}

function buildScriptVariableArrayItemDto_Args(v: ScriptVariableArrayItemDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.type);
  writer.writeBool(1, v.boolValue);
  writer.writeLong(2, v.intValue);
  writer.writeULong(3, v.uIntValue);
  writer.writeDouble(4, v.numberValue);
  writer.writeString(5, v.stringValue);
  if (v.vec3Value) writer.writeTable(6, buildVec3Dto_Args(v.vec3Value));
  if (v.colorValue) writer.writeTable(7, buildColorValueDto_Args(v.colorValue));
  return writer.finish(8);
}

function buildScriptVariableDto_Args(v: ScriptVariableDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  writer.writeTable(1, buildScriptVariableValueDto_Args(v.defaultValue));
  writer.writeString(2, v.enumType);
  writer.writeTableVector(3, v.enumOptions.map((e: any) => buildScriptVariableEnumOptionDto_Args(e)));
  return writer.finish(4);
}

function buildScriptVariableEnumOptionDto_Args(v: ScriptVariableEnumOptionDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  writer.writeLong(1, v.value);
  return writer.finish(2);
}

function buildScriptVariableOverrideDto_Args(v: ScriptVariableOverrideDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  writer.writeTable(1, buildScriptVariableValueDto_Args(v.value));
  return writer.finish(2);
}

function buildScriptVariableValueDto_Args(v: ScriptVariableValueDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.type);
  writer.writeBool(1, v.boolValue);
  writer.writeLong(2, v.intValue);
  writer.writeULong(3, v.uIntValue);
  writer.writeDouble(4, v.numberValue);
  writer.writeString(5, v.stringValue);
  if (v.vec3Value) writer.writeTable(6, buildVec3Dto_Args(v.vec3Value));
  if (v.colorValue) writer.writeTable(7, buildColorValueDto_Args(v.colorValue));
  writer.writeInt(8, v.arrayElementType);
  writer.writeTableVector(9, v.arrayValues.map((e: any) => buildScriptVariableArrayItemDto_Args(e)));
  return writer.finish(10);
}

function buildSpriteRendererDto_Args(v: SpriteRendererDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.textureAsset);
  writer.writeByte(1, v.tintR);
  writer.writeByte(2, v.tintG);
  writer.writeByte(3, v.tintB);
  writer.writeByte(4, v.tintA);
  writer.writeFloat(5, v.width);
  writer.writeFloat(6, v.height);
  writer.writeBool(7, v.billboard);
  return writer.finish(8);
}

function buildStreamEndpointDto_Args(v: StreamEndpointDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.url);
  return writer.finish(1);
}

function buildStreamOfferResultDto_Args(v: StreamOfferResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sdpAnswer);
  return writer.finish(1);
}

function buildStreamSourceDto_Args(v: StreamSourceDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.streamName);
  writer.writeString(1, v.format);
  writer.writeBool(2, v.autoStart);
  return writer.finish(3);
}

function buildStreamStatusDto_Args(v: StreamStatusDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.state);
  writer.writeString(1, v.codec);
  writer.writeUInt(2, v.width);
  writer.writeUInt(3, v.height);
  writer.writeULong(4, v.lastFrameUnixMs);
  writer.writeString(5, v.error);
  return writer.finish(6);
}

function buildTextRendererDto_Args(v: TextRendererDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.text);
  writer.writeString(1, v.fontName);
  writer.writeByte(2, v.colorR);
  writer.writeByte(3, v.colorG);
  writer.writeByte(4, v.colorB);
  writer.writeByte(5, v.colorA);
  return writer.finish(6);
}

function buildTransformDto_Args(v: TransformDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildVec3Dto_Args(v.position));
  writer.writeTable(1, buildQuaternionDto_Args(v.rotation));
  writer.writeTable(2, buildVec3Dto_Args(v.scale));
  if (v.parentId != null) writer.writeUInt(3, v.parentId);
  return writer.finish(4);
}

function buildVec3Dto_Args(v: Vec3Dto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeFloat(0, v.x);
  writer.writeFloat(1, v.y);
  writer.writeFloat(2, v.z);
  return writer.finish(3);
}

function buildVisibilityDto_Args(v: VisibilityDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.visible);
  writer.writeFloat(1, v.opacity);
  return writer.finish(2);
}

export interface GetSceneParams {
  sceneName: string;
}

export interface CreateSceneParams {
  name: string;
}

export interface DeleteSceneParams {
  sceneName: string;
  deleteFiles: boolean;
}

export interface ActivateSceneParams {
  sceneName: string;
}

export interface DeactivateSceneParams {
  sceneName: string;
}

export interface SetEditModeParams {
  sceneName: string;
  enabled: boolean;
}

export interface SaveSceneParams {
  sceneName: string;
}

export interface SetGizmoStateParams {
  mode: string;
  coordinateSpace: string;
}

export interface SetSceneEditorViewportParams {
  enabled: boolean;
  left: number;
  top: number;
  right: number;
  bottom: number;
  virtualEdgeScroll: boolean;
  suppressNativeEdgeScroll: boolean;
  releaseCursor: boolean;
}

export interface AddEntitiesParams {
  sceneName: string;
  componentsJson: string;
}

export interface RemoveEntitiesParams {
  sceneName: string;
  entityIds: number[];
}

export interface DuplicateEntitiesParams {
  sceneName: string;
  entityIds: number[];
}

export interface SetSelectionParams {
  sceneName: string;
  selectedIds: number[];
}

export interface FocusEntityParams {
  sceneName: string;
  entityId: number;
}

export interface RenameEntityParams {
  sceneName: string;
  entityId: number;
  name: string;
}

export interface GetEntityParams {
  sceneName: string;
  entityId: number;
}

export interface GetComponentsParams {
  sceneName: string;
  entityId: number;
  kinds: number[];
}

export interface SetComponentBatchParams {
  sceneName: string;
  batchDataB64: string;
}

export interface SetComponentParams {
  sceneName: string;
  entityId: number;
  componentDataB64: string;
}

export interface RemoveComponentParams {
  sceneName: string;
  entityId: number;
  kind: number;
}

export interface ListScriptLibraryParams {
  sceneName: string;
}

export interface GetScriptAssetParams {
  sceneName: string;
  scriptId: string;
}

export interface CreateScriptAssetParams {
  sceneName: string;
  name: string;
  content: string;
}

export interface UpdateScriptAssetParams {
  sceneName: string;
  scriptId: string;
  name: string;
  content: string;
}

export interface DeleteScriptAssetParams {
  sceneName: string;
  scriptId: string;
}

export interface ValidateScriptParams {
  name: string;
  content: string;
}

export interface ExportSceneParams {
  sceneName: string;
}

export interface ImportSceneParams {
  fileDataB64: string;
  name: string;
}

export interface ListPrefabsParams {
  sceneName: string;
}

export interface SavePrefabParams {
  sceneName: string;
  prefabJson: string;
}

export interface DeletePrefabParams {
  sceneName: string;
  prefabId: string;
}

export interface UpdatePrefabParams {
  sceneName: string;
  prefabId: string;
  prefabJson: string;
}

export interface ListAssetFoldersParams {
  assetType: string;
}

export interface CreateAssetFolderParams {
  assetType: string;
  folderPath: string;
}

export interface DeleteAssetFolderParams {
  assetType: string;
  folderPath: string;
}

export interface GetModelAnimationsParams {
  name: string;
}

export interface GetDecalContentParams {
  name: string;
}

export interface UploadDecalParams {
  fileName: string;
  fileDataB64: string;
  folderPath?: string;
}

export interface UploadFontParams {
  fileName: string;
  fileDataB64: string;
  fontName?: string;
  folderPath?: string;
}

export interface UploadModelParams {
  fileName: string;
  fileDataB64: string;
  folderPath?: string;
}

export interface InstallGoogleFontParams {
  family: string;
  variant?: string;
}

export interface UpdateScriptAiSettingsParams {
  settings: ScriptAiSettingsDto;
}

export interface CompleteScriptParams {
  prefix: string;
  suffix: string;
}

export interface StartScriptAgentParams {
  request: ScriptAgentRequestDto;
}

export interface GetScriptAgentJobParams {
  jobId: string;
}

export interface CancelScriptAgentParams {
  jobId: string;
}

export interface GetEntityScriptsParams {
  sceneName: string;
  entityId: number;
}

export interface SendStreamOfferParams {
  assetName: string;
  sdpOffer: string;
  iceServersJson?: string;
}

export interface CreateWhipEndpointParams {
  assetName: string;
}

export interface StartWhepParams {
  assetName: string;
  endpointUrl: string;
  bearerToken?: string;
}

export interface GetStreamStatusParams {
  assetName: string;
}

export interface CloseStreamParams {
  assetName: string;
}

export interface SubscribeEventsParams {
  sceneName: string;
}

function buildGetScene_Args(v: GetSceneParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  return writer.finish(1);
}

function buildCreateScene_Args(v: CreateSceneParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  return writer.finish(1);
}

function buildDeleteScene_Args(v: DeleteSceneParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeBool(1, v.deleteFiles);
  return writer.finish(2);
}

function buildActivateScene_Args(v: ActivateSceneParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  return writer.finish(1);
}

function buildDeactivateScene_Args(v: DeactivateSceneParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  return writer.finish(1);
}

function buildSetEditMode_Args(v: SetEditModeParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeBool(1, v.enabled);
  return writer.finish(2);
}

function buildSaveScene_Args(v: SaveSceneParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  return writer.finish(1);
}

function buildSetGizmoState_Args(v: SetGizmoStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.mode);
  writer.writeString(1, v.coordinateSpace);
  return writer.finish(2);
}

function buildSetSceneEditorViewport_Args(v: SetSceneEditorViewportParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.enabled);
  writer.writeFloat(1, v.left);
  writer.writeFloat(2, v.top);
  writer.writeFloat(3, v.right);
  writer.writeFloat(4, v.bottom);
  writer.writeBool(5, v.virtualEdgeScroll);
  writer.writeBool(6, v.suppressNativeEdgeScroll);
  writer.writeBool(7, v.releaseCursor);
  return writer.finish(8);
}

function buildAddEntities_Args(v: AddEntitiesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeString(1, v.componentsJson);
  return writer.finish(2);
}

function buildRemoveEntities_Args(v: RemoveEntitiesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeScalarVector(1, v.entityIds, 4);
  return writer.finish(2);
}

function buildDuplicateEntities_Args(v: DuplicateEntitiesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeScalarVector(1, v.entityIds, 4);
  return writer.finish(2);
}

function buildSetSelection_Args(v: SetSelectionParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeScalarVector(1, v.selectedIds, 4);
  return writer.finish(2);
}

function buildFocusEntity_Args(v: FocusEntityParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeUInt(1, v.entityId);
  return writer.finish(2);
}

function buildRenameEntity_Args(v: RenameEntityParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeUInt(1, v.entityId);
  writer.writeString(2, v.name);
  return writer.finish(3);
}

function buildGetEntity_Args(v: GetEntityParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeUInt(1, v.entityId);
  return writer.finish(2);
}

function buildGetComponents_Args(v: GetComponentsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeUInt(1, v.entityId);
  writer.writeByteVector(2, v.kinds);
  return writer.finish(3);
}

function buildSetComponentBatch_Args(v: SetComponentBatchParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeString(1, v.batchDataB64);
  return writer.finish(2);
}

function buildSetComponent_Args(v: SetComponentParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeUInt(1, v.entityId);
  writer.writeString(2, v.componentDataB64);
  return writer.finish(3);
}

function buildRemoveComponent_Args(v: RemoveComponentParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeUInt(1, v.entityId);
  writer.writeByte(2, v.kind);
  return writer.finish(3);
}

function buildListScriptLibrary_Args(v: ListScriptLibraryParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  return writer.finish(1);
}

function buildGetScriptAsset_Args(v: GetScriptAssetParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeString(1, v.scriptId);
  return writer.finish(2);
}

function buildCreateScriptAsset_Args(v: CreateScriptAssetParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeString(1, v.name);
  writer.writeString(2, v.content);
  return writer.finish(3);
}

function buildUpdateScriptAsset_Args(v: UpdateScriptAssetParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeString(1, v.scriptId);
  writer.writeString(2, v.name);
  writer.writeString(3, v.content);
  return writer.finish(4);
}

function buildDeleteScriptAsset_Args(v: DeleteScriptAssetParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeString(1, v.scriptId);
  return writer.finish(2);
}

function buildValidateScript_Args(v: ValidateScriptParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  writer.writeString(1, v.content);
  return writer.finish(2);
}

function buildExportScene_Args(v: ExportSceneParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  return writer.finish(1);
}

function buildImportScene_Args(v: ImportSceneParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.fileDataB64);
  writer.writeString(1, v.name);
  return writer.finish(2);
}

function buildListPrefabs_Args(v: ListPrefabsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  return writer.finish(1);
}

function buildSavePrefab_Args(v: SavePrefabParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeString(1, v.prefabJson);
  return writer.finish(2);
}

function buildDeletePrefab_Args(v: DeletePrefabParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeString(1, v.prefabId);
  return writer.finish(2);
}

function buildUpdatePrefab_Args(v: UpdatePrefabParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeString(1, v.prefabId);
  writer.writeString(2, v.prefabJson);
  return writer.finish(3);
}

function buildListAssetFolders_Args(v: ListAssetFoldersParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.assetType);
  return writer.finish(1);
}

function buildCreateAssetFolder_Args(v: CreateAssetFolderParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.assetType);
  writer.writeString(1, v.folderPath);
  return writer.finish(2);
}

function buildDeleteAssetFolder_Args(v: DeleteAssetFolderParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.assetType);
  writer.writeString(1, v.folderPath);
  return writer.finish(2);
}

function buildGetModelAnimations_Args(v: GetModelAnimationsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  return writer.finish(1);
}

function buildGetDecalContent_Args(v: GetDecalContentParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  return writer.finish(1);
}

function buildUploadDecal_Args(v: UploadDecalParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.fileName);
  writer.writeString(1, v.fileDataB64);
  writer.writeString(2, v.folderPath);
  return writer.finish(3);
}

function buildUploadFont_Args(v: UploadFontParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.fileName);
  writer.writeString(1, v.fileDataB64);
  writer.writeString(2, v.fontName);
  writer.writeString(3, v.folderPath);
  return writer.finish(4);
}

function buildUploadModel_Args(v: UploadModelParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.fileName);
  writer.writeString(1, v.fileDataB64);
  writer.writeString(2, v.folderPath);
  return writer.finish(3);
}

function buildInstallGoogleFont_Args(v: InstallGoogleFontParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.family);
  writer.writeString(1, v.variant);
  return writer.finish(2);
}

function buildUpdateScriptAiSettings_Args(v: UpdateScriptAiSettingsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildScriptAiSettingsDto_Args(v.settings));
  return writer.finish(1);
}

function buildCompleteScript_Args(v: CompleteScriptParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.prefix);
  writer.writeString(1, v.suffix);
  return writer.finish(2);
}

function buildStartScriptAgent_Args(v: StartScriptAgentParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildScriptAgentRequestDto_Args(v.request));
  return writer.finish(1);
}

function buildGetScriptAgentJob_Args(v: GetScriptAgentJobParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.jobId);
  return writer.finish(1);
}

function buildCancelScriptAgent_Args(v: CancelScriptAgentParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.jobId);
  return writer.finish(1);
}

function buildGetEntityScripts_Args(v: GetEntityScriptsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  writer.writeUInt(1, v.entityId);
  return writer.finish(2);
}

function buildSendStreamOffer_Args(v: SendStreamOfferParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.assetName);
  writer.writeString(1, v.sdpOffer);
  writer.writeString(2, v.iceServersJson);
  return writer.finish(3);
}

function buildCreateWhipEndpoint_Args(v: CreateWhipEndpointParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.assetName);
  return writer.finish(1);
}

function buildStartWhep_Args(v: StartWhepParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.assetName);
  writer.writeString(1, v.endpointUrl);
  writer.writeString(2, v.bearerToken);
  return writer.finish(3);
}

function buildGetStreamStatus_Args(v: GetStreamStatusParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.assetName);
  return writer.finish(1);
}

function buildCloseStream_Args(v: CloseStreamParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.assetName);
  return writer.finish(1);
}

function buildSubscribeEvents_Args(v: SubscribeEventsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.sceneName);
  return writer.finish(1);
}

export interface SceneRpc {
  listScenes(): Promise<SceneListResultDto>;
  getScene(sceneName: string): Promise<SceneDetailDto>;
  createScene(name: string): Promise<SceneSummaryDto>;
  deleteScene(sceneName: string, deleteFiles: boolean): Promise<void>;
  activateScene(sceneName: string): Promise<void>;
  deactivateScene(sceneName: string): Promise<void>;
  setEditMode(sceneName: string, enabled: boolean): Promise<void>;
  saveScene(sceneName: string): Promise<void>;
  getGizmoState(): Promise<GizmoStateDto>;
  setGizmoState(mode: string, coordinateSpace: string): Promise<GizmoStateDto>;
  getSceneEditorHudLayout(): Promise<SceneEditorHudLayoutDto>;
  setSceneEditorViewport(enabled: boolean, left: number, top: number, right: number, bottom: number, virtualEdgeScroll: boolean, suppressNativeEdgeScroll: boolean, releaseCursor: boolean): Promise<void>;
  addEntities(sceneName: string, componentsJson: string): Promise<EntityIdsResultDto>;
  removeEntities(sceneName: string, entityIds: number[]): Promise<void>;
  duplicateEntities(sceneName: string, entityIds: number[]): Promise<EntityIdsResultDto>;
  setSelection(sceneName: string, selectedIds: number[]): Promise<void>;
  focusEntity(sceneName: string, entityId: number): Promise<void>;
  renameEntity(sceneName: string, entityId: number, name: string): Promise<void>;
  getEntity(sceneName: string, entityId: number): Promise<SceneDetailDto>;
  getComponents(sceneName: string, entityId: number, kinds: number[]): Promise<EntityComponentsResultDto>;
  setComponentBatch(sceneName: string, batchDataB64: string): Promise<void>;
  setComponent(sceneName: string, entityId: number, componentDataB64: string): Promise<void>;
  removeComponent(sceneName: string, entityId: number, kind: number): Promise<void>;
  listScriptLibrary(sceneName: string): Promise<ScriptLibraryResultDto>;
  getScriptAsset(sceneName: string, scriptId: string): Promise<ScriptAssetDto>;
  createScriptAsset(sceneName: string, name: string, content: string): Promise<ScriptAssetDto>;
  updateScriptAsset(sceneName: string, scriptId: string, name: string, content: string): Promise<ScriptAssetDto>;
  deleteScriptAsset(sceneName: string, scriptId: string): Promise<void>;
  validateScript(name: string, content: string): Promise<ScriptValidationResultDto>;
  exportScene(sceneName: string): Promise<ExportResultDto>;
  importScene(fileDataB64: string, name: string): Promise<SceneSummaryDto>;
  getScriptErrors(): Promise<ScriptErrorListResultDto>;
  listPrefabs(sceneName: string): Promise<PrefabListResultDto>;
  savePrefab(sceneName: string, prefabJson: string): Promise<PrefabDto>;
  deletePrefab(sceneName: string, prefabId: string): Promise<void>;
  updatePrefab(sceneName: string, prefabId: string, prefabJson: string): Promise<PrefabDto>;
  listDecals(): Promise<AssetListResultDto>;
  listFonts(): Promise<AssetListResultDto>;
  listModels(): Promise<AssetListResultDto>;
  listAssetFolders(assetType: string): Promise<AssetFolderListResultDto>;
  createAssetFolder(assetType: string, folderPath: string): Promise<void>;
  deleteAssetFolder(assetType: string, folderPath: string): Promise<void>;
  getModelAnimations(name: string): Promise<ModelAnimationListDto>;
  getDecalContent(name: string): Promise<AssetContentResultDto>;
  uploadDecal(fileName: string, fileDataB64: string, folderPath?: string): Promise<AssetInfoDto>;
  uploadFont(fileName: string, fileDataB64: string, fontName?: string, folderPath?: string): Promise<AssetInfoDto>;
  uploadModel(fileName: string, fileDataB64: string, folderPath?: string): Promise<AssetInfoDto>;
  getFontCatalog(): Promise<FontCatalogResultDto>;
  installGoogleFont(family: string, variant?: string): Promise<FontInstallResultDto>;
  getScriptApi(): Promise<ScriptApiResultDto>;
  getScriptAiSettings(): Promise<ScriptAiSettingsDto>;
  updateScriptAiSettings(settings: ScriptAiSettingsDto): Promise<ScriptAiSettingsDto>;
  checkScriptAiHealth(): Promise<ScriptAiHealthDto>;
  completeScript(prefix: string, suffix: string): Promise<ScriptCompletionResultDto>;
  startScriptAgent(request: ScriptAgentRequestDto): Promise<ScriptAgentStartResultDto>;
  getScriptAgentJob(jobId: string): Promise<ScriptAgentJobDto>;
  cancelScriptAgent(jobId: string): Promise<void>;
  getEntityScripts(sceneName: string, entityId: number): Promise<EntityScriptsResultDto>;
  sendStreamOffer(assetName: string, sdpOffer: string, iceServersJson?: string): Promise<StreamOfferResultDto>;
  createWhipEndpoint(assetName: string): Promise<StreamEndpointDto>;
  startWhep(assetName: string, endpointUrl: string, bearerToken?: string): Promise<void>;
  getStreamStatus(assetName: string): Promise<StreamStatusDto>;
  closeStream(assetName: string): Promise<void>;
  subscribeEvents(sceneName: string): Promise<RpcSubscription<SceneEventWrapper>>;
}

export function createSceneRpc(client: RpcClient): SceneRpc {
  return {
    listScenes() {
      return client.rpc('scene.list_scenes', {  }, undefined, (data) => decodeSceneListResultDto(new FlatBufferReader(data)));
    },
    getScene(sceneName) {
      return client.rpc('scene.get_scene', { sceneName }, buildGetScene_Args, (data) => decodeSceneDetailDto(new FlatBufferReader(data)));
    },
    createScene(name) {
      return client.rpc('scene.create_scene', { name }, buildCreateScene_Args, (data) => decodeSceneSummaryDto(new FlatBufferReader(data)));
    },
    deleteScene(sceneName, deleteFiles) {
      return client.rpc('scene.delete_scene', { sceneName, deleteFiles }, buildDeleteScene_Args);
    },
    activateScene(sceneName) {
      return client.rpc('scene.activate_scene', { sceneName }, buildActivateScene_Args);
    },
    deactivateScene(sceneName) {
      return client.rpc('scene.deactivate_scene', { sceneName }, buildDeactivateScene_Args);
    },
    setEditMode(sceneName, enabled) {
      return client.rpc('scene.set_edit_mode', { sceneName, enabled }, buildSetEditMode_Args);
    },
    saveScene(sceneName) {
      return client.rpc('scene.save_scene', { sceneName }, buildSaveScene_Args);
    },
    getGizmoState() {
      return client.rpc('scene.get_gizmo_state', {  }, undefined, (data) => decodeGizmoStateDto(new FlatBufferReader(data)));
    },
    setGizmoState(mode, coordinateSpace) {
      return client.rpc('scene.set_gizmo_state', { mode, coordinateSpace }, buildSetGizmoState_Args, (data) => decodeGizmoStateDto(new FlatBufferReader(data)));
    },
    getSceneEditorHudLayout() {
      return client.rpc('scene.get_scene_editor_hud_layout', {  }, undefined, (data) => decodeSceneEditorHudLayoutDto(new FlatBufferReader(data)));
    },
    setSceneEditorViewport(enabled, left, top, right, bottom, virtualEdgeScroll, suppressNativeEdgeScroll, releaseCursor) {
      return client.rpc('scene.set_scene_editor_viewport', { enabled, left, top, right, bottom, virtualEdgeScroll, suppressNativeEdgeScroll, releaseCursor }, buildSetSceneEditorViewport_Args);
    },
    addEntities(sceneName, componentsJson) {
      return client.rpc('scene.add_entities', { sceneName, componentsJson }, buildAddEntities_Args, (data) => decodeEntityIdsResultDto(new FlatBufferReader(data)));
    },
    removeEntities(sceneName, entityIds) {
      return client.rpc('scene.remove_entities', { sceneName, entityIds }, buildRemoveEntities_Args);
    },
    duplicateEntities(sceneName, entityIds) {
      return client.rpc('scene.duplicate_entities', { sceneName, entityIds }, buildDuplicateEntities_Args, (data) => decodeEntityIdsResultDto(new FlatBufferReader(data)));
    },
    setSelection(sceneName, selectedIds) {
      return client.rpc('scene.set_selection', { sceneName, selectedIds }, buildSetSelection_Args);
    },
    focusEntity(sceneName, entityId) {
      return client.rpc('scene.focus_entity', { sceneName, entityId }, buildFocusEntity_Args);
    },
    renameEntity(sceneName, entityId, name) {
      return client.rpc('scene.rename_entity', { sceneName, entityId, name }, buildRenameEntity_Args);
    },
    getEntity(sceneName, entityId) {
      return client.rpc('scene.get_entity', { sceneName, entityId }, buildGetEntity_Args, (data) => decodeSceneDetailDto(new FlatBufferReader(data)));
    },
    getComponents(sceneName, entityId, kinds) {
      return client.rpc('scene.get_components', { sceneName, entityId, kinds }, buildGetComponents_Args, (data) => decodeEntityComponentsResultDto(new FlatBufferReader(data)));
    },
    setComponentBatch(sceneName, batchDataB64) {
      return client.rpc('scene.set_component_batch', { sceneName, batchDataB64 }, buildSetComponentBatch_Args);
    },
    setComponent(sceneName, entityId, componentDataB64) {
      return client.rpc('scene.set_component', { sceneName, entityId, componentDataB64 }, buildSetComponent_Args);
    },
    removeComponent(sceneName, entityId, kind) {
      return client.rpc('scene.remove_component', { sceneName, entityId, kind }, buildRemoveComponent_Args);
    },
    listScriptLibrary(sceneName) {
      return client.rpc('scene.list_script_library', { sceneName }, buildListScriptLibrary_Args, (data) => decodeScriptLibraryResultDto(new FlatBufferReader(data)));
    },
    getScriptAsset(sceneName, scriptId) {
      return client.rpc('scene.get_script_asset', { sceneName, scriptId }, buildGetScriptAsset_Args, (data) => decodeScriptAssetDto(new FlatBufferReader(data)));
    },
    createScriptAsset(sceneName, name, content) {
      return client.rpc('scene.create_script_asset', { sceneName, name, content }, buildCreateScriptAsset_Args, (data) => decodeScriptAssetDto(new FlatBufferReader(data)));
    },
    updateScriptAsset(sceneName, scriptId, name, content) {
      return client.rpc('scene.update_script_asset', { sceneName, scriptId, name, content }, buildUpdateScriptAsset_Args, (data) => decodeScriptAssetDto(new FlatBufferReader(data)));
    },
    deleteScriptAsset(sceneName, scriptId) {
      return client.rpc('scene.delete_script_asset', { sceneName, scriptId }, buildDeleteScriptAsset_Args);
    },
    validateScript(name, content) {
      return client.rpc('scene.validate_script', { name, content }, buildValidateScript_Args, (data) => decodeScriptValidationResultDto(new FlatBufferReader(data)));
    },
    exportScene(sceneName) {
      return client.rpc('scene.export_scene', { sceneName }, buildExportScene_Args, (data) => decodeExportResultDto(new FlatBufferReader(data)));
    },
    importScene(fileDataB64, name) {
      return client.rpc('scene.import_scene', { fileDataB64, name }, buildImportScene_Args, (data) => decodeSceneSummaryDto(new FlatBufferReader(data)));
    },
    getScriptErrors() {
      return client.rpc('scene.get_script_errors', {  }, undefined, (data) => decodeScriptErrorListResultDto(new FlatBufferReader(data)));
    },
    listPrefabs(sceneName) {
      return client.rpc('scene.list_prefabs', { sceneName }, buildListPrefabs_Args, (data) => decodePrefabListResultDto(new FlatBufferReader(data)));
    },
    savePrefab(sceneName, prefabJson) {
      return client.rpc('scene.save_prefab', { sceneName, prefabJson }, buildSavePrefab_Args, (data) => decodePrefabDto(new FlatBufferReader(data)));
    },
    deletePrefab(sceneName, prefabId) {
      return client.rpc('scene.delete_prefab', { sceneName, prefabId }, buildDeletePrefab_Args);
    },
    updatePrefab(sceneName, prefabId, prefabJson) {
      return client.rpc('scene.update_prefab', { sceneName, prefabId, prefabJson }, buildUpdatePrefab_Args, (data) => decodePrefabDto(new FlatBufferReader(data)));
    },
    listDecals() {
      return client.rpc('scene.list_decals', {  }, undefined, (data) => decodeAssetListResultDto(new FlatBufferReader(data)));
    },
    listFonts() {
      return client.rpc('scene.list_fonts', {  }, undefined, (data) => decodeAssetListResultDto(new FlatBufferReader(data)));
    },
    listModels() {
      return client.rpc('scene.list_models', {  }, undefined, (data) => decodeAssetListResultDto(new FlatBufferReader(data)));
    },
    listAssetFolders(assetType) {
      return client.rpc('scene.list_asset_folders', { assetType }, buildListAssetFolders_Args, (data) => decodeAssetFolderListResultDto(new FlatBufferReader(data)));
    },
    createAssetFolder(assetType, folderPath) {
      return client.rpc('scene.create_asset_folder', { assetType, folderPath }, buildCreateAssetFolder_Args);
    },
    deleteAssetFolder(assetType, folderPath) {
      return client.rpc('scene.delete_asset_folder', { assetType, folderPath }, buildDeleteAssetFolder_Args);
    },
    getModelAnimations(name) {
      return client.rpc('scene.get_model_animations', { name }, buildGetModelAnimations_Args, (data) => decodeModelAnimationListDto(new FlatBufferReader(data)));
    },
    getDecalContent(name) {
      return client.rpc('scene.get_decal_content', { name }, buildGetDecalContent_Args, (data) => decodeAssetContentResultDto(new FlatBufferReader(data)));
    },
    uploadDecal(fileName, fileDataB64, folderPath) {
      return client.rpc('scene.upload_decal', { fileName, fileDataB64, folderPath }, buildUploadDecal_Args, (data) => decodeAssetInfoDto(new FlatBufferReader(data)));
    },
    uploadFont(fileName, fileDataB64, fontName, folderPath) {
      return client.rpc('scene.upload_font', { fileName, fileDataB64, fontName, folderPath }, buildUploadFont_Args, (data) => decodeAssetInfoDto(new FlatBufferReader(data)));
    },
    uploadModel(fileName, fileDataB64, folderPath) {
      return client.rpc('scene.upload_model', { fileName, fileDataB64, folderPath }, buildUploadModel_Args, (data) => decodeAssetInfoDto(new FlatBufferReader(data)));
    },
    getFontCatalog() {
      return client.rpc('scene.get_font_catalog', {  }, undefined, (data) => decodeFontCatalogResultDto(new FlatBufferReader(data)));
    },
    installGoogleFont(family, variant) {
      return client.rpc('scene.install_google_font', { family, variant }, buildInstallGoogleFont_Args, (data) => decodeFontInstallResultDto(new FlatBufferReader(data)));
    },
    getScriptApi() {
      return client.rpc('scene.get_script_api', {  }, undefined, (data) => decodeScriptApiResultDto(new FlatBufferReader(data)));
    },
    getScriptAiSettings() {
      return client.rpc('scene.get_script_ai_settings', {  }, undefined, (data) => decodeScriptAiSettingsDto(new FlatBufferReader(data)));
    },
    updateScriptAiSettings(settings) {
      return client.rpc('scene.update_script_ai_settings', { settings }, buildUpdateScriptAiSettings_Args, (data) => decodeScriptAiSettingsDto(new FlatBufferReader(data)));
    },
    checkScriptAiHealth() {
      return client.rpc('scene.check_script_ai_health', {  }, undefined, (data) => decodeScriptAiHealthDto(new FlatBufferReader(data)));
    },
    completeScript(prefix, suffix) {
      return client.rpc('scene.complete_script', { prefix, suffix }, buildCompleteScript_Args, (data) => decodeScriptCompletionResultDto(new FlatBufferReader(data)));
    },
    startScriptAgent(request) {
      return client.rpc('scene.start_script_agent', { request }, buildStartScriptAgent_Args, (data) => decodeScriptAgentStartResultDto(new FlatBufferReader(data)));
    },
    getScriptAgentJob(jobId) {
      return client.rpc('scene.get_script_agent_job', { jobId }, buildGetScriptAgentJob_Args, (data) => decodeScriptAgentJobDto(new FlatBufferReader(data)));
    },
    cancelScriptAgent(jobId) {
      return client.rpc('scene.cancel_script_agent', { jobId }, buildCancelScriptAgent_Args);
    },
    getEntityScripts(sceneName, entityId) {
      return client.rpc('scene.get_entity_scripts', { sceneName, entityId }, buildGetEntityScripts_Args, (data) => decodeEntityScriptsResultDto(new FlatBufferReader(data)));
    },
    sendStreamOffer(assetName, sdpOffer, iceServersJson) {
      return client.rpc('scene.send_stream_offer', { assetName, sdpOffer, iceServersJson }, buildSendStreamOffer_Args, (data) => decodeStreamOfferResultDto(new FlatBufferReader(data)));
    },
    createWhipEndpoint(assetName) {
      return client.rpc('scene.create_whip_endpoint', { assetName }, buildCreateWhipEndpoint_Args, (data) => decodeStreamEndpointDto(new FlatBufferReader(data)));
    },
    startWhep(assetName, endpointUrl, bearerToken) {
      return client.rpc('scene.start_whep', { assetName, endpointUrl, bearerToken }, buildStartWhep_Args);
    },
    getStreamStatus(assetName) {
      return client.rpc('scene.get_stream_status', { assetName }, buildGetStreamStatus_Args, (data) => decodeStreamStatusDto(new FlatBufferReader(data)));
    },
    closeStream(assetName) {
      return client.rpc('scene.close_stream', { assetName }, buildCloseStream_Args);
    },
    subscribeEvents(sceneName) {
      return client.subscribe('scene.subscribe_events', { sceneName }, buildSubscribeEvents_Args);
    },
  };
}

""";
    }
}
