namespace MiviDex.Rpc.Contracts.Generated;

public static class GameRpcTypeScript
{
    public const string Source = @"
// Auto-generated RPC client for game
// DO NOT EDIT — regenerate from C# interface IGameRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@bluebottle/rpc';
import type { RpcSubscription } from '@bluebottle/rpc';

export interface CameraSyncStateDto {
  roomName: string;
  senderMemberId: string;
  schemaVersion: number;
  posX: number;
  posY: number;
  posZ: number;
  rotYaw: number;
  rotPitch: number;
  rotRoll: number;
  velX: number;
  velY: number;
  velZ: number;
  isTeleport: boolean;
  utcTimestamp: bigint;
  sequence: number;
}

export interface GameMirrorStateDto {
  roomName: string;
  senderMemberId: string;
  gameTime: number;
  playbackSpeed: number;
  gameState: number;
  utcTimestamp: bigint;
}

export interface RoomMemberDto {
  memberId: string;
  clientId: string;
  clientType: string;
  clientName: string;
  state: string;
  isHost: boolean;
  isActiveHost: boolean;
  presence: number;
  cameraBroadcast: number;
}

function decodeCameraSyncStateDto(r: FlatBufferReader): CameraSyncStateDto {
  return {
    roomName: r.readString(0) ?? '',
    senderMemberId: r.readString(1) ?? '',
    schemaVersion: r.readUShort(2),
    posX: r.readFloat(3),
    posY: r.readFloat(4),
    posZ: r.readFloat(5),
    rotYaw: r.readFloat(6),
    rotPitch: r.readFloat(7),
    rotRoll: r.readFloat(8),
    velX: r.readFloat(9),
    velY: r.readFloat(10),
    velZ: r.readFloat(11),
    isTeleport: r.readBool(12),
    utcTimestamp: r.readULong(13),
    sequence: r.readUInt(14),
  };
}

function decodeGameMirrorStateDto(r: FlatBufferReader): GameMirrorStateDto {
  return {
    roomName: r.readString(0) ?? '',
    senderMemberId: r.readString(1) ?? '',
    gameTime: r.readFloat(2),
    playbackSpeed: r.readFloat(3),
    gameState: r.readByte(4),
    utcTimestamp: r.readULong(5),
  };
}

function decodeRoomMemberDto(r: FlatBufferReader): RoomMemberDto {
  return {
    memberId: r.readString(0) ?? '',
    clientId: r.readString(1) ?? '',
    clientType: r.readString(2) ?? '',
    clientName: r.readString(3) ?? '',
    state: r.readString(4) ?? '',
    isHost: r.readBool(5),
    isActiveHost: r.readBool(6),
    presence: r.readInt(7),
    cameraBroadcast: r.readInt(8),
  };
}

function buildCameraSyncStateDto_Args(v: CameraSyncStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.senderMemberId);
  writer.writeUShort(2, v.schemaVersion);
  writer.writeFloat(3, v.posX);
  writer.writeFloat(4, v.posY);
  writer.writeFloat(5, v.posZ);
  writer.writeFloat(6, v.rotYaw);
  writer.writeFloat(7, v.rotPitch);
  writer.writeFloat(8, v.rotRoll);
  writer.writeFloat(9, v.velX);
  writer.writeFloat(10, v.velY);
  writer.writeFloat(11, v.velZ);
  writer.writeBool(12, v.isTeleport);
  writer.writeULong(13, v.utcTimestamp);
  writer.writeUInt(14, v.sequence);
  return writer.finish(15);
}

function buildGameMirrorStateDto_Args(v: GameMirrorStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.senderMemberId);
  writer.writeFloat(2, v.gameTime);
  writer.writeFloat(3, v.playbackSpeed);
  writer.writeByte(4, v.gameState);
  writer.writeULong(5, v.utcTimestamp);
  return writer.finish(6);
}

function buildRoomMemberDto_Args(v: RoomMemberDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.memberId);
  writer.writeString(1, v.clientId);
  writer.writeString(2, v.clientType);
  writer.writeString(3, v.clientName);
  writer.writeString(4, v.state);
  writer.writeBool(5, v.isHost);
  writer.writeBool(6, v.isActiveHost);
  writer.writeInt(7, v.presence);
  writer.writeInt(8, v.cameraBroadcast);
  return writer.finish(9);
}

export interface SendMirrorStateParams {
  state: GameMirrorStateDto;
}

export interface SubscribeMirrorStateParams {
  roomName: string;
}

export interface SendCameraStateParams {
  state: CameraSyncStateDto;
}

export interface SubscribeCameraStateParams {
  roomName: string;
}

export interface GetActiveHostParams {
  roomName: string;
}

function buildSendMirrorState_Args(v: SendMirrorStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildGameMirrorStateDto_Args(v.state));
  return writer.finish(1);
}

function buildSubscribeMirrorState_Args(v: SubscribeMirrorStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildSendCameraState_Args(v: SendCameraStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildCameraSyncStateDto_Args(v.state));
  return writer.finish(1);
}

function buildSubscribeCameraState_Args(v: SubscribeCameraStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildGetActiveHost_Args(v: GetActiveHostParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

export interface GameRpc {
  sendMirrorState(state: GameMirrorStateDto): Promise<void>;
  subscribeMirrorState(roomName: string): Promise<RpcSubscription<GameMirrorStateDto>>;
  sendCameraState(state: CameraSyncStateDto): Promise<void>;
  subscribeCameraState(roomName: string): Promise<RpcSubscription<CameraSyncStateDto>>;
  getActiveHost(roomName: string): Promise<RoomMemberDto>;
}

export function createGameRpc(client: RpcClient): GameRpc {
  return {
    sendMirrorState(state) {
      return client.rpc('game.send_mirror_state', { state }, buildSendMirrorState_Args);
    },
    subscribeMirrorState(roomName) {
      return client.subscribe('game.subscribe_mirror_state', { roomName }, buildSubscribeMirrorState_Args, (data) => decodeGameMirrorStateDto(new FlatBufferReader(data)));
    },
    sendCameraState(state) {
      return client.rpc('game.send_camera_state', { state }, buildSendCameraState_Args);
    },
    subscribeCameraState(roomName) {
      return client.subscribe('game.subscribe_camera_state', { roomName }, buildSubscribeCameraState_Args, (data) => decodeCameraSyncStateDto(new FlatBufferReader(data)));
    },
    getActiveHost(roomName) {
      return client.rpc('game.get_active_host', { roomName }, buildGetActiveHost_Args, (data) => decodeRoomMemberDto(new FlatBufferReader(data)));
    },
  };
}
";
}
