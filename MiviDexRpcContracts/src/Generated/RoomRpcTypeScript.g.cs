namespace MiviDex.Rpc.Contracts.Generated;

public static class RoomRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for room
// DO NOT EDIT — regenerate from C# interface IRoomRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface RoomDto {
  roomName: string;
  roomType: string;
  hasPassword: boolean;
  createdAt: string;
  lastActivityAt: string;
  members: RoomMemberDto[];
  ownMemberId: string;
  revision: bigint;
}

export interface RoomEventDto {
  eventType: string;
  roomName: string;
  member: RoomMemberDto | null;
  revision: bigint;
  members: RoomMemberDto[];
}

export interface RoomListDto {
  rooms: RoomDto[];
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

function decodeRoomDto(r: FlatBufferReader): RoomDto {
  return {
    roomName: r.readString(0) ?? '',
    roomType: r.readString(1) ?? '',
    hasPassword: r.readBool(2),
    createdAt: r.readString(3) ?? '',
    lastActivityAt: r.readString(4) ?? '',
    members: r.readTableVector(5, decodeRoomMemberDto) ?? [],
    ownMemberId: r.readString(6) ?? '',
    revision: r.readULong(7),
  };
}

function decodeRoomEventDto(r: FlatBufferReader): RoomEventDto {
  return {
    eventType: r.readString(0) ?? '',
    roomName: r.readString(1) ?? '',
    member: r.readTable(2, decodeRoomMemberDto),
    revision: r.readULong(3),
    members: r.readTableVector(4, decodeRoomMemberDto) ?? [],
  };
}

function decodeRoomListDto(r: FlatBufferReader): RoomListDto {
  return {
    rooms: r.readTableVector(0, decodeRoomDto) ?? [],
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

function buildRoomDto_Args(v: RoomDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.roomType);
  writer.writeBool(2, v.hasPassword);
  writer.writeString(3, v.createdAt);
  writer.writeString(4, v.lastActivityAt);
  writer.writeTableVector(5, v.members.map((e: any) => buildRoomMemberDto_Args(e)));
  writer.writeString(6, v.ownMemberId);
  writer.writeULong(7, v.revision);
  return writer.finish(8);
}

function buildRoomEventDto_Args(v: RoomEventDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.eventType);
  writer.writeString(1, v.roomName);
  if (v.member) writer.writeTable(2, buildRoomMemberDto_Args(v.member));
  writer.writeULong(3, v.revision);
  writer.writeTableVector(4, v.members.map((e: any) => buildRoomMemberDto_Args(e)));
  return writer.finish(5);
}

function buildRoomListDto_Args(v: RoomListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.rooms.map((e: any) => buildRoomDto_Args(e)));
  return writer.finish(1);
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

export interface CreateParams {
  roomType: string;
  roomName?: string;
  password?: string;
}

export interface JoinParams {
  roomName: string;
  password?: string;
  clientName?: string;
  isHost: boolean;
  clientType?: string;
  accessKey?: string;
  sessionId?: string;
}

export interface SetNameParams {
  roomName: string;
  clientName: string;
}

export interface SetStateParams {
  roomName: string;
  state: string;
}

export interface SetCameraBroadcastParams {
  roomName: string;
  enabled: boolean;
}

export interface LeaveParams {
  roomName: string;
}

export interface ListParams {
  roomType?: string;
}

export interface GetInfoParams {
  roomName: string;
}

export interface ArchiveParams {
  roomName: string;
}

export interface DeleteParams {
  roomName: string;
}

export interface ClaimHostParams {
  roomName: string;
}

export interface ReleaseHostParams {
  roomName: string;
}

export interface SetActiveHostParams {
  roomName: string;
  memberId: string;
}

export interface KickParams {
  roomName: string;
  memberId: string;
}

export interface SubscribeEventsParams {
  roomName: string;
}

function buildCreate_Args(v: CreateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomType);
  writer.writeString(1, v.roomName);
  writer.writeString(2, v.password);
  return writer.finish(3);
}

function buildJoin_Args(v: JoinParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.password);
  writer.writeString(2, v.clientName);
  writer.writeBool(3, v.isHost);
  writer.writeString(4, v.clientType);
  writer.writeString(5, v.accessKey);
  writer.writeString(6, v.sessionId);
  return writer.finish(7);
}

function buildSetName_Args(v: SetNameParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.clientName);
  return writer.finish(2);
}

function buildSetState_Args(v: SetStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.state);
  return writer.finish(2);
}

function buildSetCameraBroadcast_Args(v: SetCameraBroadcastParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeBool(1, v.enabled);
  return writer.finish(2);
}

function buildLeave_Args(v: LeaveParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildList_Args(v: ListParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomType);
  return writer.finish(1);
}

function buildGetInfo_Args(v: GetInfoParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildArchive_Args(v: ArchiveParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildDelete_Args(v: DeleteParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildClaimHost_Args(v: ClaimHostParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildReleaseHost_Args(v: ReleaseHostParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildSetActiveHost_Args(v: SetActiveHostParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.memberId);
  return writer.finish(2);
}

function buildKick_Args(v: KickParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.memberId);
  return writer.finish(2);
}

function buildSubscribeEvents_Args(v: SubscribeEventsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

export interface RoomRpc {
  create(roomType: string, roomName?: string, password?: string): Promise<RoomDto>;
  join(roomName: string, password: string, clientName: string, isHost: boolean, clientType?: string, accessKey?: string, sessionId?: string): Promise<RoomDto>;
  setName(roomName: string, clientName: string): Promise<void>;
  setState(roomName: string, state: string): Promise<void>;
  setCameraBroadcast(roomName: string, enabled: boolean): Promise<void>;
  leave(roomName: string): Promise<void>;
  list(roomType?: string): Promise<RoomListDto>;
  getInfo(roomName: string): Promise<RoomDto>;
  archive(roomName: string): Promise<void>;
  delete(roomName: string): Promise<void>;
  claimHost(roomName: string): Promise<void>;
  releaseHost(roomName: string): Promise<void>;
  setActiveHost(roomName: string, memberId: string): Promise<void>;
  kick(roomName: string, memberId: string): Promise<void>;
  subscribeEvents(roomName: string): Promise<RpcSubscription<RoomEventDto>>;
}

export function createRoomRpc(client: RpcClient): RoomRpc {
  return {
    create(roomType, roomName, password) {
      return client.rpc('room.create', { roomType, roomName, password }, buildCreate_Args, (data) => decodeRoomDto(new FlatBufferReader(data)));
    },
    join(roomName, password, clientName, isHost, clientType, accessKey, sessionId) {
      return client.rpc('room.join', { roomName, password, clientName, isHost, clientType, accessKey, sessionId }, buildJoin_Args, (data) => decodeRoomDto(new FlatBufferReader(data)));
    },
    setName(roomName, clientName) {
      return client.rpc('room.set_name', { roomName, clientName }, buildSetName_Args);
    },
    setState(roomName, state) {
      return client.rpc('room.set_state', { roomName, state }, buildSetState_Args);
    },
    setCameraBroadcast(roomName, enabled) {
      return client.rpc('room.set_camera_broadcast', { roomName, enabled }, buildSetCameraBroadcast_Args);
    },
    leave(roomName) {
      return client.rpc('room.leave', { roomName }, buildLeave_Args);
    },
    list(roomType) {
      return client.rpc('room.list', { roomType }, buildList_Args, (data) => decodeRoomListDto(new FlatBufferReader(data)));
    },
    getInfo(roomName) {
      return client.rpc('room.get_info', { roomName }, buildGetInfo_Args, (data) => decodeRoomDto(new FlatBufferReader(data)));
    },
    archive(roomName) {
      return client.rpc('room.archive', { roomName }, buildArchive_Args);
    },
    delete(roomName) {
      return client.rpc('room.delete', { roomName }, buildDelete_Args);
    },
    claimHost(roomName) {
      return client.rpc('room.claim_host', { roomName }, buildClaimHost_Args);
    },
    releaseHost(roomName) {
      return client.rpc('room.release_host', { roomName }, buildReleaseHost_Args);
    },
    setActiveHost(roomName, memberId) {
      return client.rpc('room.set_active_host', { roomName, memberId }, buildSetActiveHost_Args);
    },
    kick(roomName, memberId) {
      return client.rpc('room.kick', { roomName, memberId }, buildKick_Args);
    },
    subscribeEvents(roomName) {
      return client.subscribe('room.subscribe_events', { roomName }, buildSubscribeEvents_Args, (data) => decodeRoomEventDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
