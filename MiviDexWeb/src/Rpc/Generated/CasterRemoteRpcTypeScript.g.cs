namespace MiviDex.Web.Rpc.Generated
{
    public static class CasterRemoteRpcTypeScript
    {
        public const string Source = @"
// Auto-generated RPC client for caster_remote
// DO NOT EDIT — regenerate from C# interface ICasterRemoteRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface CasterAccessProfileDto {
  profileId: string;
  name: string;
  accessKey: string;
  showRoster: boolean;
  showEventFeed: boolean;
  showTeamfightTools: boolean;
  showPostgame: boolean;
  inviteUrl: string;
  inviteUrlWithPassword: string;
}

export interface CasterRemoteVisibilityDto {
  showRoster: boolean;
  showEventFeed: boolean;
  showTeamfightTools: boolean;
  showPostgame: boolean;
}

export interface CasterSessionStatusDto {
  active: boolean;
  entitled: boolean;
  roomName: string;
  inviteUrl: string;
  inviteUrlWithPassword: string;
  password: string;
  error: string;
  visibility: CasterRemoteVisibilityDto | null;
  autoStart: boolean;
  profiles: CasterAccessProfileDto[];
}

function decodeCasterAccessProfileDto(r: FlatBufferReader): CasterAccessProfileDto {
  return {
    profileId: r.readString(0) ?? '',
    name: r.readString(1) ?? '',
    accessKey: r.readString(2) ?? '',
    showRoster: r.readBool(3),
    showEventFeed: r.readBool(4),
    showTeamfightTools: r.readBool(5),
    showPostgame: r.readBool(6),
    inviteUrl: r.readString(7) ?? '',
    inviteUrlWithPassword: r.readString(8) ?? '',
  };
}

function decodeCasterRemoteVisibilityDto(r: FlatBufferReader): CasterRemoteVisibilityDto {
  return {
    showRoster: r.readBool(0),
    showEventFeed: r.readBool(1),
    showTeamfightTools: r.readBool(2),
    showPostgame: r.readBool(3),
  };
}

function decodeCasterSessionStatusDto(r: FlatBufferReader): CasterSessionStatusDto {
  return {
    active: r.readBool(0),
    entitled: r.readBool(1),
    roomName: r.readString(2) ?? '',
    inviteUrl: r.readString(3) ?? '',
    inviteUrlWithPassword: r.readString(4) ?? '',
    password: r.readString(5) ?? '',
    error: r.readString(6) ?? '',
    visibility: r.readTable(7, decodeCasterRemoteVisibilityDto),
    autoStart: r.readBool(8),
    profiles: r.readTableVector(9, decodeCasterAccessProfileDto) ?? [],
  };
}

function buildCasterAccessProfileDto_Args(v: CasterAccessProfileDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.profileId);
  writer.writeString(1, v.name);
  writer.writeString(2, v.accessKey);
  writer.writeBool(3, v.showRoster);
  writer.writeBool(4, v.showEventFeed);
  writer.writeBool(5, v.showTeamfightTools);
  writer.writeBool(6, v.showPostgame);
  writer.writeString(7, v.inviteUrl);
  writer.writeString(8, v.inviteUrlWithPassword);
  return writer.finish(9);
}

function buildCasterRemoteVisibilityDto_Args(v: CasterRemoteVisibilityDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.showRoster);
  writer.writeBool(1, v.showEventFeed);
  writer.writeBool(2, v.showTeamfightTools);
  writer.writeBool(3, v.showPostgame);
  return writer.finish(4);
}

function buildCasterSessionStatusDto_Args(v: CasterSessionStatusDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.active);
  writer.writeBool(1, v.entitled);
  writer.writeString(2, v.roomName);
  writer.writeString(3, v.inviteUrl);
  writer.writeString(4, v.inviteUrlWithPassword);
  writer.writeString(5, v.password);
  writer.writeString(6, v.error);
  if (v.visibility) writer.writeTable(7, buildCasterRemoteVisibilityDto_Args(v.visibility));
  writer.writeBool(8, v.autoStart);
  writer.writeTableVector(9, v.profiles.map((e: any) => buildCasterAccessProfileDto_Args(e)));
  return writer.finish(10);
}

export interface KickParams {
  memberId: string;
}

export interface SetCasterVisibilityParams {
  visibility: CasterRemoteVisibilityDto;
}

export interface SetCasterProfilesParams {
  profiles: CasterAccessProfileDto[];
}

export interface SetCasterAutoStartParams {
  enabled: boolean;
}

function buildKick_Args(v: KickParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.memberId);
  return writer.finish(1);
}

function buildSetCasterVisibility_Args(v: SetCasterVisibilityParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildCasterRemoteVisibilityDto_Args(v.visibility));
  return writer.finish(1);
}

function buildSetCasterProfiles_Args(v: SetCasterProfilesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.profiles.map((e: any) => buildCasterAccessProfileDto_Args(e)));
  return writer.finish(1);
}

function buildSetCasterAutoStart_Args(v: SetCasterAutoStartParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.enabled);
  return writer.finish(1);
}

export interface Caster_remoteRpc {
  status(): Promise<CasterSessionStatusDto>;
  startSession(): Promise<CasterSessionStatusDto>;
  stopSession(): Promise<void>;
  kick(memberId: string): Promise<void>;
  setCasterVisibility(visibility: CasterRemoteVisibilityDto): Promise<CasterSessionStatusDto>;
  setCasterProfiles(profiles: CasterAccessProfileDto[]): Promise<CasterSessionStatusDto>;
  setCasterAutoStart(enabled: boolean): Promise<CasterSessionStatusDto>;
}

export function createCaster_remoteRpc(client: RpcClient): Caster_remoteRpc {
  return {
    status() {
      return client.rpc('caster_remote.status', {  }, undefined, (data) => decodeCasterSessionStatusDto(new FlatBufferReader(data)));
    },
    startSession() {
      return client.rpc('caster_remote.start_session', {  }, undefined, (data) => decodeCasterSessionStatusDto(new FlatBufferReader(data)));
    },
    stopSession() {
      return client.rpc('caster_remote.stop_session', {  }, undefined);
    },
    kick(memberId) {
      return client.rpc('caster_remote.kick', { memberId }, buildKick_Args);
    },
    setCasterVisibility(visibility) {
      return client.rpc('caster_remote.set_caster_visibility', { visibility }, buildSetCasterVisibility_Args, (data) => decodeCasterSessionStatusDto(new FlatBufferReader(data)));
    },
    setCasterProfiles(profiles) {
      return client.rpc('caster_remote.set_caster_profiles', { profiles }, buildSetCasterProfiles_Args, (data) => decodeCasterSessionStatusDto(new FlatBufferReader(data)));
    },
    setCasterAutoStart(enabled) {
      return client.rpc('caster_remote.set_caster_auto_start', { enabled }, buildSetCasterAutoStart_Args, (data) => decodeCasterSessionStatusDto(new FlatBufferReader(data)));
    },
  };
}
";
    }
}
