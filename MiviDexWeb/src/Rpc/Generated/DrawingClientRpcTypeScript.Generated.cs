namespace MiviDex.Web.Rpc.Generated
{
    public static class DrawingClientRpcTypeScript
    {
        public const string Source = """

// Auto-generated RPC client for drawing_client
// DO NOT EDIT — regenerate from C# interface IDrawingClientRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface DrawingAnchorTargetDto {
  networkId: number;
  team: number;
  slot: number;
  displayName: string;
  championName: string;
  championImageUrl: string;
  championAlias: string;
  isAlive: boolean;
}

export interface DrawingEventDto {
  roomName: string;
  eventType: string;
  strokeId: string;
  color: string;
  isArea: boolean;
  hasOutline: boolean;
  fillColor: string;
  width: number;
  layer: number;
  vanishTime: number;
  timeMode: number;
  startTip: number;
  endTip: number;
  lineStyle: number;
  points: Vector3Dto[];
  pointGameTimes: number[];
  anchorNetworkId: number;
  pressures: number[];
}

export interface DrawingPropertiesDto {
  active: boolean;
  color: string;
  width: number;
  layer: string;
  startTip: string;
  endTip: string;
  vanishTime: number;
  timeMode: string;
  anchorMode: boolean;
  selectedAnchorNetworkId: number;
  anchorTargets: DrawingAnchorTargetDto[];
  cameraLockNetworkId: number;
}

export interface DrawingStateDto {
  completedStrokes: DrawingStrokeDto[];
  inProgressStrokes: DrawingStrokeDto[];
}

export interface DrawingStrokeDto {
  strokeId: string;
  isArea: boolean;
  hasOutline: boolean;
  fillColor: string;
  color: string;
  width: number;
  layer: number;
  vanishTime: number;
  timeMode: number;
  startTip: number;
  endTip: number;
  lineStyle: number;
  points: Vector3Dto[];
  pointGameTimes: number[];
  anchorNetworkId: number;
  pressures: number[];
}

export interface Vector3Dto {
  x: number;
  y: number;
  z: number;
}

function decodeDrawingAnchorTargetDto(r: FlatBufferReader): DrawingAnchorTargetDto {
  return {
    networkId: r.readUInt(0),
    team: r.readInt(1),
    slot: r.readInt(2),
    displayName: r.readString(3) ?? '',
    championName: r.readString(4) ?? '',
    championImageUrl: r.readString(5) ?? '',
    championAlias: r.readString(6) ?? '',
    isAlive: r.readBool(7),
  };
}

function decodeDrawingEventDto(r: FlatBufferReader): DrawingEventDto {
  return {
    roomName: r.readString(0) ?? '',
    eventType: r.readString(1) ?? '',
    strokeId: r.readString(2) ?? '',
    color: r.readString(3) ?? '',
    isArea: r.readBool(4),
    hasOutline: r.readBool(5),
    fillColor: r.readString(6) ?? '',
    width: r.readFloat(7),
    layer: r.readInt(8),
    vanishTime: r.readFloat(9),
    timeMode: r.readInt(10),
    startTip: r.readInt(11),
    endTip: r.readInt(12),
    lineStyle: r.readInt(13),
    points: r.readTableVector(14, decodeVector3Dto) ?? [],
    pointGameTimes: r.readFloatVector(15) ?? [],
    anchorNetworkId: r.readUInt(16),
    pressures: r.readFloatVector(17) ?? [],
  };
}

function decodeDrawingPropertiesDto(r: FlatBufferReader): DrawingPropertiesDto {
  return {
    active: r.readBool(0),
    color: r.readString(1) ?? '',
    width: r.readFloat(2),
    layer: r.readString(3) ?? '',
    startTip: r.readString(4) ?? '',
    endTip: r.readString(5) ?? '',
    vanishTime: r.readFloat(6),
    timeMode: r.readString(7) ?? '',
    anchorMode: r.readBool(8),
    selectedAnchorNetworkId: r.readUInt(9),
    anchorTargets: r.readTableVector(10, decodeDrawingAnchorTargetDto) ?? [],
    cameraLockNetworkId: r.readUInt(11),
  };
}

function decodeDrawingStateDto(r: FlatBufferReader): DrawingStateDto {
  return {
    completedStrokes: r.readTableVector(0, decodeDrawingStrokeDto) ?? [],
    inProgressStrokes: r.readTableVector(1, decodeDrawingStrokeDto) ?? [],
  };
}

function decodeDrawingStrokeDto(r: FlatBufferReader): DrawingStrokeDto {
  return {
    strokeId: r.readString(0) ?? '',
    isArea: r.readBool(1),
    hasOutline: r.readBool(2),
    fillColor: r.readString(3) ?? '',
    color: r.readString(4) ?? '',
    width: r.readFloat(5),
    layer: r.readInt(6),
    vanishTime: r.readFloat(7),
    timeMode: r.readInt(8),
    startTip: r.readInt(9),
    endTip: r.readInt(10),
    lineStyle: r.readInt(11),
    points: r.readTableVector(12, decodeVector3Dto) ?? [],
    pointGameTimes: r.readFloatVector(13) ?? [],
    anchorNetworkId: r.readUInt(14),
    pressures: r.readFloatVector(15) ?? [],
  };
}

function decodeVector3Dto(r: FlatBufferReader): Vector3Dto {
  return {
    x: r.readFloat(0),
    y: r.readFloat(1),
    z: r.readFloat(2),
  };
}

function buildDrawingAnchorTargetDto_Args(v: DrawingAnchorTargetDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.networkId);
  writer.writeInt(1, v.team);
  writer.writeInt(2, v.slot);
  writer.writeString(3, v.displayName);
  writer.writeString(4, v.championName);
  writer.writeString(5, v.championImageUrl);
  writer.writeString(6, v.championAlias);
  writer.writeBool(7, v.isAlive);
  return writer.finish(8);
}

function buildDrawingEventDto_Args(v: DrawingEventDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.eventType);
  writer.writeString(2, v.strokeId);
  writer.writeString(3, v.color);
  writer.writeBool(4, v.isArea);
  writer.writeBool(5, v.hasOutline);
  writer.writeString(6, v.fillColor);
  writer.writeFloat(7, v.width);
  writer.writeInt(8, v.layer);
  writer.writeFloat(9, v.vanishTime);
  writer.writeInt(10, v.timeMode);
  writer.writeInt(11, v.startTip);
  writer.writeInt(12, v.endTip);
  writer.writeInt(13, v.lineStyle);
  writer.writeTableVector(14, v.points.map((e: any) => buildVector3Dto_Args(e)));
  writer.writeFloatVector(15, v.pointGameTimes);
  writer.writeUInt(16, v.anchorNetworkId);
  writer.writeFloatVector(17, v.pressures);
  return writer.finish(18);
}

function buildDrawingPropertiesDto_Args(v: DrawingPropertiesDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.active);
  writer.writeString(1, v.color);
  writer.writeFloat(2, v.width);
  writer.writeString(3, v.layer);
  writer.writeString(4, v.startTip);
  writer.writeString(5, v.endTip);
  writer.writeFloat(6, v.vanishTime);
  writer.writeString(7, v.timeMode);
  writer.writeBool(8, v.anchorMode);
  writer.writeUInt(9, v.selectedAnchorNetworkId);
  writer.writeTableVector(10, v.anchorTargets.map((e: any) => buildDrawingAnchorTargetDto_Args(e)));
  writer.writeUInt(11, v.cameraLockNetworkId);
  return writer.finish(12);
}

function buildDrawingStateDto_Args(v: DrawingStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.completedStrokes.map((e: any) => buildDrawingStrokeDto_Args(e)));
  writer.writeTableVector(1, v.inProgressStrokes.map((e: any) => buildDrawingStrokeDto_Args(e)));
  return writer.finish(2);
}

function buildDrawingStrokeDto_Args(v: DrawingStrokeDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.strokeId);
  writer.writeBool(1, v.isArea);
  writer.writeBool(2, v.hasOutline);
  writer.writeString(3, v.fillColor);
  writer.writeString(4, v.color);
  writer.writeFloat(5, v.width);
  writer.writeInt(6, v.layer);
  writer.writeFloat(7, v.vanishTime);
  writer.writeInt(8, v.timeMode);
  writer.writeInt(9, v.startTip);
  writer.writeInt(10, v.endTip);
  writer.writeInt(11, v.lineStyle);
  writer.writeTableVector(12, v.points.map((e: any) => buildVector3Dto_Args(e)));
  writer.writeFloatVector(13, v.pointGameTimes);
  writer.writeUInt(14, v.anchorNetworkId);
  writer.writeFloatVector(15, v.pressures);
  return writer.finish(16);
}

function buildVector3Dto_Args(v: Vector3Dto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeFloat(0, v.x);
  writer.writeFloat(1, v.y);
  writer.writeFloat(2, v.z);
  return writer.finish(3);
}

export interface SendEventParams {
  evt: DrawingEventDto;
}

export interface GetStateParams {
  roomName: string;
}

export interface SetToolParams {
  tool: number;
}

export interface SetActiveParams {
  isActive: boolean;
}

export interface SetColorParams {
  colorHex: string;
}

export interface SetFillColorParams {
  colorHex: string;
}

export interface SetHasOutlineParams {
  hasOutline: boolean;
}

export interface SetAnchorModeParams {
  enabled: boolean;
}

export interface SetAnchorTargetParams {
  networkId: number;
}

export interface SetCameraLockParams {
  networkId: number;
}

export interface SetThicknessParams {
  thickness: number;
}

export interface SetLayerParams {
  layer: number;
}

export interface SetStartTipParams {
  tip: number;
}

export interface SetEndTipParams {
  tip: number;
}

export interface SetLineStyleParams {
  lineStyle: number;
}

export interface SetVanishTimeParams {
  seconds: number;
}

export interface SetTimeModeParams {
  timeMode: number;
}

function buildSendEvent_Args(v: SendEventParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildDrawingEventDto_Args(v.evt));
  return writer.finish(1);
}

function buildGetState_Args(v: GetStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildSetTool_Args(v: SetToolParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.tool);
  return writer.finish(1);
}

function buildSetActive_Args(v: SetActiveParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.isActive);
  return writer.finish(1);
}

function buildSetColor_Args(v: SetColorParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.colorHex);
  return writer.finish(1);
}

function buildSetFillColor_Args(v: SetFillColorParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.colorHex);
  return writer.finish(1);
}

function buildSetHasOutline_Args(v: SetHasOutlineParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.hasOutline);
  return writer.finish(1);
}

function buildSetAnchorMode_Args(v: SetAnchorModeParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.enabled);
  return writer.finish(1);
}

function buildSetAnchorTarget_Args(v: SetAnchorTargetParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.networkId);
  return writer.finish(1);
}

function buildSetCameraLock_Args(v: SetCameraLockParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.networkId);
  return writer.finish(1);
}

function buildSetThickness_Args(v: SetThicknessParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.thickness);
  return writer.finish(1);
}

function buildSetLayer_Args(v: SetLayerParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.layer);
  return writer.finish(1);
}

function buildSetStartTip_Args(v: SetStartTipParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.tip);
  return writer.finish(1);
}

function buildSetEndTip_Args(v: SetEndTipParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.tip);
  return writer.finish(1);
}

function buildSetLineStyle_Args(v: SetLineStyleParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.lineStyle);
  return writer.finish(1);
}

function buildSetVanishTime_Args(v: SetVanishTimeParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeFloat(0, v.seconds);
  return writer.finish(1);
}

function buildSetTimeMode_Args(v: SetTimeModeParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.timeMode);
  return writer.finish(1);
}

export interface Drawing_clientRpc {
  sendEvent(evt: DrawingEventDto): Promise<void>;
  getState(roomName: string): Promise<DrawingStateDto>;
  setTool(tool: number): Promise<void>;
  setActive(isActive: boolean): Promise<void>;
  clearDrawings(): Promise<void>;
  undo(): Promise<void>;
  redo(): Promise<void>;
  setColor(colorHex: string): Promise<void>;
  setFillColor(colorHex: string): Promise<void>;
  setHasOutline(hasOutline: boolean): Promise<void>;
  setAnchorMode(enabled: boolean): Promise<void>;
  setAnchorTarget(networkId: number): Promise<void>;
  setCameraLock(networkId: number): Promise<void>;
  setThickness(thickness: number): Promise<void>;
  setLayer(layer: number): Promise<void>;
  setStartTip(tip: number): Promise<void>;
  setEndTip(tip: number): Promise<void>;
  setLineStyle(lineStyle: number): Promise<void>;
  setVanishTime(seconds: number): Promise<void>;
  setTimeMode(timeMode: number): Promise<void>;
  getProperties(): Promise<DrawingPropertiesDto>;
}

export function createDrawing_clientRpc(client: RpcClient): Drawing_clientRpc {
  return {
    sendEvent(evt) {
      return client.rpc('drawing_client.send_event', { evt }, buildSendEvent_Args);
    },
    getState(roomName) {
      return client.rpc('drawing_client.get_state', { roomName }, buildGetState_Args, (data) => decodeDrawingStateDto(new FlatBufferReader(data)));
    },
    setTool(tool) {
      return client.rpc('drawing_client.set_tool', { tool }, buildSetTool_Args);
    },
    setActive(isActive) {
      return client.rpc('drawing_client.set_active', { isActive }, buildSetActive_Args);
    },
    clearDrawings() {
      return client.rpc('drawing_client.clear_drawings', {  }, undefined);
    },
    undo() {
      return client.rpc('drawing_client.undo', {  }, undefined);
    },
    redo() {
      return client.rpc('drawing_client.redo', {  }, undefined);
    },
    setColor(colorHex) {
      return client.rpc('drawing_client.set_color', { colorHex }, buildSetColor_Args);
    },
    setFillColor(colorHex) {
      return client.rpc('drawing_client.set_fill_color', { colorHex }, buildSetFillColor_Args);
    },
    setHasOutline(hasOutline) {
      return client.rpc('drawing_client.set_has_outline', { hasOutline }, buildSetHasOutline_Args);
    },
    setAnchorMode(enabled) {
      return client.rpc('drawing_client.set_anchor_mode', { enabled }, buildSetAnchorMode_Args);
    },
    setAnchorTarget(networkId) {
      return client.rpc('drawing_client.set_anchor_target', { networkId }, buildSetAnchorTarget_Args);
    },
    setCameraLock(networkId) {
      return client.rpc('drawing_client.set_camera_lock', { networkId }, buildSetCameraLock_Args);
    },
    setThickness(thickness) {
      return client.rpc('drawing_client.set_thickness', { thickness }, buildSetThickness_Args);
    },
    setLayer(layer) {
      return client.rpc('drawing_client.set_layer', { layer }, buildSetLayer_Args);
    },
    setStartTip(tip) {
      return client.rpc('drawing_client.set_start_tip', { tip }, buildSetStartTip_Args);
    },
    setEndTip(tip) {
      return client.rpc('drawing_client.set_end_tip', { tip }, buildSetEndTip_Args);
    },
    setLineStyle(lineStyle) {
      return client.rpc('drawing_client.set_line_style', { lineStyle }, buildSetLineStyle_Args);
    },
    setVanishTime(seconds) {
      return client.rpc('drawing_client.set_vanish_time', { seconds }, buildSetVanishTime_Args);
    },
    setTimeMode(timeMode) {
      return client.rpc('drawing_client.set_time_mode', { timeMode }, buildSetTimeMode_Args);
    },
    getProperties() {
      return client.rpc('drawing_client.get_properties', {  }, undefined, (data) => decodeDrawingPropertiesDto(new FlatBufferReader(data)));
    },
  };
}

""";
    }
}
