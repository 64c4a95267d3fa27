namespace MiviDex.Rpc.Contracts.Generated;

public static class BrushRpcTypeScript
{
    public const string Source = @"
// Auto-generated RPC client for brush
// DO NOT EDIT — regenerate from C# interface IBrushRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@bluebottle/rpc';
import type { RpcSubscription } from '@bluebottle/rpc';

export interface BrushAnchorTargetDto {
  networkId: number;
  team: number;
  slot: number;
  displayName: string;
  championName: string;
  championImageUrl: string;
  isAlive: boolean;
}

export interface BrushCommandDto {
  roomName: string;
  commandId: string;
  senderMemberId: string;
  senderName: string;
  commandType: string;
  intValue: number;
  uintValue: number;
  floatValue: number;
  boolValue: boolean;
  stringValue: string;
}

export interface BrushPresetDto {
  id: string;
  name: string;
  color?: string | null;
  width: number;
  layer?: string | null;
  startTip?: string | null;
  endTip?: string | null;
  lineStyle?: string | null;
  vanishTime: number;
  timeMode?: string | null;
  areaMode?: string | null;
  outlineColor?: string | null;
  hasOutline: number;
  fillColor?: string | null;
  fillOpacity: number;
}

export interface BrushStateDto {
  roomName: string;
  revision: bigint;
  sessionActive: boolean;
  active: boolean;
  tool: number;
  color: string;
  fillColor: string;
  hasOutline: boolean;
  width: number;
  layer: string;
  startTip: string;
  endTip: string;
  lineStyle: string;
  vanishTime: number;
  timeMode: string;
  anchorMode: boolean;
  selectedAnchorNetworkId: number;
  anchorTargets: BrushAnchorTargetDto[];
  cameraLockNetworkId: number;
  presets: BrushPresetDto[];
  gameConnected: number;
}

function decodeBrushAnchorTargetDto(r: FlatBufferReader): BrushAnchorTargetDto {
  return {
    networkId: r.readUInt(0),
    team: r.readInt(1),
    slot: r.readInt(2),
    displayName: r.readString(3) ?? '',
    championName: r.readString(4) ?? '',
    championImageUrl: r.readString(5) ?? '',
    isAlive: r.readBool(6),
  };
}

function decodeBrushCommandDto(r: FlatBufferReader): BrushCommandDto {
  return {
    roomName: r.readString(0) ?? '',
    commandId: r.readString(1) ?? '',
    senderMemberId: r.readString(2) ?? '',
    senderName: r.readString(3) ?? '',
    commandType: r.readString(4) ?? '',
    intValue: r.readInt(5),
    uintValue: r.readUInt(6),
    floatValue: r.readFloat(7),
    boolValue: r.readBool(8),
    stringValue: r.readString(9) ?? '',
  };
}

function decodeBrushPresetDto(r: FlatBufferReader): BrushPresetDto {
  return {
    id: r.readString(0) ?? '',
    name: r.readString(1) ?? '',
    color: r.readString(2),
    width: r.readFloat(3),
    layer: r.readString(4),
    startTip: r.readString(5),
    endTip: r.readString(6),
    lineStyle: r.readString(7),
    vanishTime: r.readFloat(8),
    timeMode: r.readString(9),
    areaMode: r.readString(10),
    outlineColor: r.readString(11),
    hasOutline: r.readInt(12),
    fillColor: r.readString(13),
    fillOpacity: r.readFloat(14),
  };
}

function decodeBrushStateDto(r: FlatBufferReader): BrushStateDto {
  return {
    roomName: r.readString(0) ?? '',
    revision: r.readLong(1),
    sessionActive: r.readBool(2),
    active: r.readBool(3),
    tool: r.readInt(4),
    color: r.readString(5) ?? '',
    fillColor: r.readString(6) ?? '',
    hasOutline: r.readBool(7),
    width: r.readFloat(8),
    layer: r.readString(9) ?? '',
    startTip: r.readString(10) ?? '',
    endTip: r.readString(11) ?? '',
    lineStyle: r.readString(12) ?? '',
    vanishTime: r.readFloat(13),
    timeMode: r.readString(14) ?? '',
    anchorMode: r.readBool(15),
    selectedAnchorNetworkId: r.readUInt(16),
    anchorTargets: r.readTableVector(17, decodeBrushAnchorTargetDto) ?? [],
    cameraLockNetworkId: r.readUInt(18),
    presets: r.readTableVector(19, decodeBrushPresetDto) ?? [],
    gameConnected: r.readInt(20),
  };
}

function buildBrushAnchorTargetDto_Args(v: BrushAnchorTargetDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeUInt(0, v.networkId);
  writer.writeInt(1, v.team);
  writer.writeInt(2, v.slot);
  writer.writeString(3, v.displayName);
  writer.writeString(4, v.championName);
  writer.writeString(5, v.championImageUrl);
  writer.writeBool(6, v.isAlive);
  return writer.finish(7);
}

function buildBrushCommandDto_Args(v: BrushCommandDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.commandId);
  writer.writeString(2, v.senderMemberId);
  writer.writeString(3, v.senderName);
  writer.writeString(4, v.commandType);
  writer.writeInt(5, v.intValue);
  writer.writeUInt(6, v.uintValue);
  writer.writeFloat(7, v.floatValue);
  writer.writeBool(8, v.boolValue);
  writer.writeString(9, v.stringValue);
  return writer.finish(10);
}

function buildBrushPresetDto_Args(v: BrushPresetDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.id);
  writer.writeString(1, v.name);
  writer.writeString(2, v.color);
  writer.writeFloat(3, v.width);
  writer.writeString(4, v.layer);
  writer.writeString(5, v.startTip);
  writer.writeString(6, v.endTip);
  writer.writeString(7, v.lineStyle);
  writer.writeFloat(8, v.vanishTime);
  writer.writeString(9, v.timeMode);
  writer.writeString(10, v.areaMode);
  writer.writeString(11, v.outlineColor);
  writer.writeInt(12, v.hasOutline);
  writer.writeString(13, v.fillColor);
  writer.writeFloat(14, v.fillOpacity);
  return writer.finish(15);
}

function buildBrushStateDto_Args(v: BrushStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeLong(1, v.revision);
  writer.writeBool(2, v.sessionActive);
  writer.writeBool(3, v.active);
  writer.writeInt(4, v.tool);
  writer.writeString(5, v.color);
  writer.writeString(6, v.fillColor);
  writer.writeBool(7, v.hasOutline);
  writer.writeFloat(8, v.width);
  writer.writeString(9, v.layer);
  writer.writeString(10, v.startTip);
  writer.writeString(11, v.endTip);
  writer.writeString(12, v.lineStyle);
  writer.writeFloat(13, v.vanishTime);
  writer.writeString(14, v.timeMode);
  writer.writeBool(15, v.anchorMode);
  writer.writeUInt(16, v.selectedAnchorNetworkId);
  writer.writeTableVector(17, v.anchorTargets.map((e: any) => buildBrushAnchorTargetDto_Args(e)));
  writer.writeUInt(18, v.cameraLockNetworkId);
  writer.writeTableVector(19, v.presets.map((e: any) => buildBrushPresetDto_Args(e)));
  writer.writeInt(20, v.gameConnected);
  return writer.finish(21);
}

export interface SendBrushCommandParams {
  cmd: BrushCommandDto;
}

export interface PublishBrushStateParams {
  state: BrushStateDto;
}

export interface GetBrushStateParams {
  roomName: string;
}

export interface ClearBrushStateParams {
  roomName: string;
}

export interface SubscribeBrushCommandsParams {
  roomName: string;
}

export interface SubscribeBrushStateParams {
  roomName: string;
}

function buildSendBrushCommand_Args(v: SendBrushCommandParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildBrushCommandDto_Args(v.cmd));
  return writer.finish(1);
}

function buildPublishBrushState_Args(v: PublishBrushStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildBrushStateDto_Args(v.state));
  return writer.finish(1);
}

function buildGetBrushState_Args(v: GetBrushStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildClearBrushState_Args(v: ClearBrushStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildSubscribeBrushCommands_Args(v: SubscribeBrushCommandsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildSubscribeBrushState_Args(v: SubscribeBrushStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

export interface BrushRpc {
  sendBrushCommand(cmd: BrushCommandDto): Promise<void>;
  publishBrushState(state: BrushStateDto): Promise<void>;
  getBrushState(roomName: string): Promise<BrushStateDto>;
  clearBrushState(roomName: string): Promise<void>;
  subscribeBrushCommands(roomName: string): Promise<RpcSubscription<BrushCommandDto>>;
  subscribeBrushState(roomName: string): Promise<RpcSubscription<BrushStateDto>>;
}

export function createBrushRpc(client: RpcClient): BrushRpc {
  return {
    sendBrushCommand(cmd) {
      return client.rpc('brush.send_brush_command', { cmd }, buildSendBrushCommand_Args);
    },
    publishBrushState(state) {
      return client.rpc('brush.publish_brush_state', { state }, buildPublishBrushState_Args);
    },
    getBrushState(roomName) {
      return client.rpc('brush.get_brush_state', { roomName }, buildGetBrushState_Args, (data) => decodeBrushStateDto(new FlatBufferReader(data)));
    },
    clearBrushState(roomName) {
      return client.rpc('brush.clear_brush_state', { roomName }, buildClearBrushState_Args);
    },
    subscribeBrushCommands(roomName) {
      return client.subscribe('brush.subscribe_brush_commands', { roomName }, buildSubscribeBrushCommands_Args, (data) => decodeBrushCommandDto(new FlatBufferReader(data)));
    },
    subscribeBrushState(roomName) {
      return client.subscribe('brush.subscribe_brush_state', { roomName }, buildSubscribeBrushState_Args, (data) => decodeBrushStateDto(new FlatBufferReader(data)));
    },
  };
}
";
}
