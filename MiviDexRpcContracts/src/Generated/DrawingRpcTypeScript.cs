namespace MiviDex.Rpc.Contracts.Generated;

public static class DrawingRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for drawing
// DO NOT EDIT — regenerate from C# interface IDrawingRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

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

export interface ClearDrawingStateParams {
  roomName: string;
}

export interface SubscribeDrawingEventsParams {
  roomName: string;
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

function buildClearDrawingState_Args(v: ClearDrawingStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildSubscribeDrawingEvents_Args(v: SubscribeDrawingEventsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

export interface DrawingRpc {
  sendEvent(evt: DrawingEventDto): Promise<void>;
  getState(roomName: string): Promise<DrawingStateDto>;
  clearDrawingState(roomName: string): Promise<void>;
  subscribeDrawingEvents(roomName: string): Promise<RpcSubscription<DrawingEventDto>>;
}

export function createDrawingRpc(client: RpcClient): DrawingRpc {
  return {
    sendEvent(evt) {
      return client.rpc('drawing.send_event', { evt }, buildSendEvent_Args);
    },
    getState(roomName) {
      return client.rpc('drawing.get_state', { roomName }, buildGetState_Args, (data) => decodeDrawingStateDto(new FlatBufferReader(data)));
    },
    clearDrawingState(roomName) {
      return client.rpc('drawing.clear_drawing_state', { roomName }, buildClearDrawingState_Args);
    },
    subscribeDrawingEvents(roomName) {
      return client.subscribe('drawing.subscribe_drawing_events', { roomName }, buildSubscribeDrawingEvents_Args, (data) => decodeDrawingEventDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
