using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated
{
    public static class ServerRpcTypeScript
    {
        public const string Source = """

// Auto-generated RPC client for server
// DO NOT EDIT — regenerate from C# interface IServerRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface MirrorStatusDto {
  isHosting: boolean;
  isReceiving: boolean;
  currentRoomName?: string | null;
  hasGameTime: boolean;
  gameTime: number;
  playbackSpeed: number;
  gameState: number;
  paused: boolean;
  lastSyncAgeMs: number;
  latencyMs: number;
  broadcastCamera: boolean;
  cameraFollowing: boolean;
  cameraLastUpdateAgeMs: number;
  cameraFollowRequested: boolean;
  hostCameraBroadcast: number;
}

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

export interface ServerStatusDto {
  connected: boolean;
  serverUrl: string;
  syncEnabled: boolean;
  currentRoomName?: string | null;
  lastRoomName?: string | null;
  lastRoomPassword?: string | null;
  lastServerUrl?: string | null;
  autoConnect: boolean;
  defaultServerUrl: string;
  memberDisplayName?: string | null;
}

function decodeMirrorStatusDto(r: FlatBufferReader): MirrorStatusDto {
  return {
    isHosting: r.readBool(0),
    isReceiving: r.readBool(1),
    currentRoomName: r.readString(2),
    hasGameTime: r.readBool(3),
    gameTime: r.readFloat(4),
    playbackSpeed: r.readFloat(5),
    gameState: r.readInt(6),
    paused: r.readBool(7),
    lastSyncAgeMs: r.readDouble(8),
    latencyMs: r.readDouble(9),
    broadcastCamera: r.readBool(10),
    cameraFollowing: r.readBool(11),
    cameraLastUpdateAgeMs: r.readDouble(12),
    cameraFollowRequested: r.readBool(13),
    hostCameraBroadcast: r.readInt(14),
  };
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

function decodeServerStatusDto(r: FlatBufferReader): ServerStatusDto {
  return {
    connected: r.readBool(0),
    serverUrl: r.readString(1) ?? '',
    syncEnabled: r.readBool(2),
    currentRoomName: r.readString(3),
    lastRoomName: r.readString(4),
    lastRoomPassword: r.readString(5),
    lastServerUrl: r.readString(6),
    autoConnect: r.readBool(7),
    defaultServerUrl: r.readString(8) ?? '',
    memberDisplayName: r.readString(9),
  };
}

function buildMirrorStatusDto_Args(v: MirrorStatusDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.isHosting);
  writer.writeBool(1, v.isReceiving);
  writer.writeString(2, v.currentRoomName);
  writer.writeBool(3, v.hasGameTime);
  writer.writeFloat(4, v.gameTime);
  writer.writeFloat(5, v.playbackSpeed);
  writer.writeInt(6, v.gameState);
  writer.writeBool(7, v.paused);
  writer.writeDouble(8, v.lastSyncAgeMs);
  writer.writeDouble(9, v.latencyMs);
  writer.writeBool(10, v.broadcastCamera);
  writer.writeBool(11, v.cameraFollowing);
  writer.writeDouble(12, v.cameraLastUpdateAgeMs);
  writer.writeBool(13, v.cameraFollowRequested);
  writer.writeInt(14, v.hostCameraBroadcast);
  return writer.finish(15);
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

function buildServerStatusDto_Args(v: ServerStatusDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.connected);
  writer.writeString(1, v.serverUrl);
  writer.writeBool(2, v.syncEnabled);
  writer.writeString(3, v.currentRoomName);
  writer.writeString(4, v.lastRoomName);
  writer.writeString(5, v.lastRoomPassword);
  writer.writeString(6, v.lastServerUrl);
  writer.writeBool(7, v.autoConnect);
  writer.writeString(8, v.defaultServerUrl);
  writer.writeString(9, v.memberDisplayName);
  return writer.finish(10);
}

export interface ConnectParams {
  serverUrl?: string;
}

export interface JoinRoomParams {
  roomName: string;
  password?: string;
  clientName?: string;
  isHost: boolean;
}

export interface SetClientNameParams {
  roomName: string;
  clientName: string;
}

export interface SetMemberStateParams {
  roomName: string;
  state: string;
}

export interface LeaveRoomParams {
  roomName: string;
}

export interface ListRoomsParams {
  roomType?: string;
}

export interface CreateRoomParams {
  roomType: string;
  roomName?: string;
  password?: string;
}

export interface GetRoomInfoParams {
  roomName: string;
}

export interface EnableSyncParams {
  roomName: string;
}

export interface UpdateConfigParams {
  serverUrl?: string;
  autoConnect: boolean;
}

export interface UpdateMemberDisplayNameParams {
  displayName: string;
}

export interface ClaimHostParams {
  roomName: string;
}

export interface ReleaseHostParams {
  roomName: string;
}

export interface SetServerDebugKeyParams {
  apiKey?: string;
}

export interface SetBroadcastCameraParams {
  enabled: boolean;
}

export interface SetCameraFollowParams {
  enabled: boolean;
}

export interface SubscribeRoomStateParams {
  roomName: string;
}

function buildConnect_Args(v: ConnectParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.serverUrl);
  return writer.finish(1);
}

function buildJoinRoom_Args(v: JoinRoomParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.password);
  writer.writeString(2, v.clientName);
  writer.writeBool(3, v.isHost);
  return writer.finish(4);
}

function buildSetClientName_Args(v: SetClientNameParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.clientName);
  return writer.finish(2);
}

function buildSetMemberState_Args(v: SetMemberStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  writer.writeString(1, v.state);
  return writer.finish(2);
}

function buildLeaveRoom_Args(v: LeaveRoomParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildListRooms_Args(v: ListRoomsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomType);
  return writer.finish(1);
}

function buildCreateRoom_Args(v: CreateRoomParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomType);
  writer.writeString(1, v.roomName);
  writer.writeString(2, v.password);
  return writer.finish(3);
}

function buildGetRoomInfo_Args(v: GetRoomInfoParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildEnableSync_Args(v: EnableSyncParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

function buildUpdateConfig_Args(v: UpdateConfigParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.serverUrl);
  writer.writeBool(1, v.autoConnect);
  return writer.finish(2);
}

function buildUpdateMemberDisplayName_Args(v: UpdateMemberDisplayNameParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.displayName);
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

function buildSetServerDebugKey_Args(v: SetServerDebugKeyParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.apiKey);
  return writer.finish(1);
}

function buildSetBroadcastCamera_Args(v: SetBroadcastCameraParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.enabled);
  return writer.finish(1);
}

function buildSetCameraFollow_Args(v: SetCameraFollowParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.enabled);
  return writer.finish(1);
}

function buildSubscribeRoomState_Args(v: SubscribeRoomStateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.roomName);
  return writer.finish(1);
}

export interface ServerRpc {
  status(): Promise<ServerStatusDto>;
  connect(serverUrl?: string): Promise<boolean>;
  disconnect(): Promise<void>;
  joinRoom(roomName: string, password: string, clientName: string, isHost: boolean): Promise<RoomDto>;
  setClientName(roomName: string, clientName: string): Promise<void>;
  setMemberState(roomName: string, state: string): Promise<void>;
  leaveRoom(roomName: string): Promise<void>;
  listRooms(roomType?: string): Promise<RoomListDto>;
  createRoom(roomType: string, roomName?: string, password?: string): Promise<RoomDto>;
  getRoomInfo(roomName: string): Promise<RoomDto>;
  enableSync(roomName: string): Promise<boolean>;
  disableSync(): Promise<void>;
  updateConfig(serverUrl: string, autoConnect: boolean): Promise<void>;
  updateMemberDisplayName(displayName: string): Promise<void>;
  claimHost(roomName: string): Promise<void>;
  releaseHost(roomName: string): Promise<void>;
  getServerDebug(): Promise<string>;
  setServerDebugKey(apiKey?: string): Promise<void>;
  clearServerLogs(): Promise<void>;
  getMirrorStatus(): Promise<MirrorStatusDto>;
  enableMirrorReceive(): Promise<void>;
  disableMirrorReceive(): Promise<void>;
  setBroadcastCamera(enabled: boolean): Promise<void>;
  setCameraFollow(enabled: boolean): Promise<void>;
  subscribeRoomState(roomName: string): Promise<RpcSubscription<RoomDto>>;
}

export function createServerRpc(client: RpcClient): ServerRpc {
  return {
    status() {
      return client.rpc('server.status', {  }, undefined, (data) => decodeServerStatusDto(new FlatBufferReader(data)));
    },
    connect(serverUrl) {
      return client.rpc('server.connect', { serverUrl }, buildConnect_Args, (data) => new FlatBufferReader(data).readBool(0));
    },
    disconnect() {
      return client.rpc('server.disconnect', {  }, undefined);
    },
    joinRoom(roomName, password, clientName, isHost) {
      return client.rpc('server.join_room', { roomName, password, clientName, isHost }, buildJoinRoom_Args, (data) => decodeRoomDto(new FlatBufferReader(data)));
    },
    setClientName(roomName, clientName) {
      return client.rpc('server.set_client_name', { roomName, clientName }, buildSetClientName_Args);
    },
    setMemberState(roomName, state) {
      return client.rpc('server.set_member_state', { roomName, state }, buildSetMemberState_Args);
    },
    leaveRoom(roomName) {
      return client.rpc('server.leave_room', { roomName }, buildLeaveRoom_Args);
    },
    listRooms(roomType) {
      return client.rpc('server.list_rooms', { roomType }, buildListRooms_Args, (data) => decodeRoomListDto(new FlatBufferReader(data)));
    },
    createRoom(roomType, roomName, password) {
      return client.rpc('server.create_room', { roomType, roomName, password }, buildCreateRoom_Args, (data) => decodeRoomDto(new FlatBufferReader(data)));
    },
    getRoomInfo(roomName) {
      return client.rpc('server.get_room_info', { roomName }, buildGetRoomInfo_Args, (data) => decodeRoomDto(new FlatBufferReader(data)));
    },
    enableSync(roomName) {
      return client.rpc('server.enable_sync', { roomName }, buildEnableSync_Args, (data) => new FlatBufferReader(data).readBool(0));
    },
    disableSync() {
      return client.rpc('server.disable_sync', {  }, undefined);
    },
    updateConfig(serverUrl, autoConnect) {
      return client.rpc('server.update_config', { serverUrl, autoConnect }, buildUpdateConfig_Args);
    },
    updateMemberDisplayName(displayName) {
      return client.rpc('server.update_member_display_name', { displayName }, buildUpdateMemberDisplayName_Args);
    },
    claimHost(roomName) {
      return client.rpc('server.claim_host', { roomName }, buildClaimHost_Args);
    },
    releaseHost(roomName) {
      return client.rpc('server.release_host', { roomName }, buildReleaseHost_Args);
    },
    getServerDebug() {
      return client.rpc('server.get_server_debug', {  }, undefined, (data) => new FlatBufferReader(data).readString(0) ?? '');
    },
    setServerDebugKey(apiKey) {
      return client.rpc('server.set_server_debug_key', { apiKey }, buildSetServerDebugKey_Args);
    },
    clearServerLogs() {
      return client.rpc('server.clear_server_logs', {  }, undefined);
    },
    getMirrorStatus() {
      return client.rpc('server.get_mirror_status', {  }, undefined, (data) => decodeMirrorStatusDto(new FlatBufferReader(data)));
    },
    enableMirrorReceive() {
      return client.rpc('server.enable_mirror_receive', {  }, undefined);
    },
    disableMirrorReceive() {
      return client.rpc('server.disable_mirror_receive', {  }, undefined);
    },
    setBroadcastCamera(enabled) {
      return client.rpc('server.set_broadcast_camera', { enabled }, buildSetBroadcastCamera_Args);
    },
    setCameraFollow(enabled) {
      return client.rpc('server.set_camera_follow', { enabled }, buildSetCameraFollow_Args);
    },
    subscribeRoomState(roomName) {
      return client.subscribe('server.subscribe_room_state', { roomName }, buildSubscribeRoomState_Args, (data) => decodeRoomDto(new FlatBufferReader(data)));
    },
  };
}

""";
    }
}
