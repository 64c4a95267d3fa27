using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated
{
    public static class SettingsRpcTypeScript
    {
        public const string Source = """

// Auto-generated RPC client for settings
// DO NOT EDIT — regenerate from C# interface ISettingsRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface ReleaseHistoryDto {
  releases: ReleaseNoteEntryDto[];
}

export interface ReleaseNoteEntryDto {
  version: string;
  notesHtml: string;
  isCurrent: boolean;
}

export interface UpdateSettingsDto {
  currentChannel: string;
  currentVersion: string;
  isInstalled: boolean;
  availableChannels: (string | null)[];
  analyticsEnabled: boolean;
}

function decodeReleaseHistoryDto(r: FlatBufferReader): ReleaseHistoryDto {
  return {
    releases: r.readTableVector(0, decodeReleaseNoteEntryDto) ?? [],
  };
}

function decodeReleaseNoteEntryDto(r: FlatBufferReader): ReleaseNoteEntryDto {
  return {
    version: r.readString(0) ?? '',
    notesHtml: r.readString(1) ?? '',
    isCurrent: r.readBool(2),
  };
}

function decodeUpdateSettingsDto(r: FlatBufferReader): UpdateSettingsDto {
  return {
    currentChannel: r.readString(0) ?? '',
    currentVersion: r.readString(1) ?? '',
    isInstalled: r.readBool(2),
    availableChannels: r.readStringVector(3) ?? [],
    analyticsEnabled: r.readBool(4),
  };
}

function buildReleaseHistoryDto_Args(v: ReleaseHistoryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.releases.map((e: any) => buildReleaseNoteEntryDto_Args(e)));
  return writer.finish(1);
}

function buildReleaseNoteEntryDto_Args(v: ReleaseNoteEntryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.version);
  writer.writeString(1, v.notesHtml);
  writer.writeBool(2, v.isCurrent);
  return writer.finish(3);
}

function buildUpdateSettingsDto_Args(v: UpdateSettingsDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.currentChannel);
  writer.writeString(1, v.currentVersion);
  writer.writeBool(2, v.isInstalled);
  writer.writeStringVector(3, v.availableChannels);
  writer.writeBool(4, v.analyticsEnabled);
  return writer.finish(5);
}

export interface SetReleaseChannelParams {
  channel: string;
}

export interface SetAnalyticsEnabledParams {
  enabled: boolean;
}

function buildSetReleaseChannel_Args(v: SetReleaseChannelParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.channel);
  return writer.finish(1);
}

function buildSetAnalyticsEnabled_Args(v: SetAnalyticsEnabledParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.enabled);
  return writer.finish(1);
}

export interface SettingsRpc {
  getUpdateSettings(): Promise<UpdateSettingsDto>;
  setReleaseChannel(channel: string): Promise<void>;
  checkForUpdates(): Promise<void>;
  getReleaseHistory(): Promise<ReleaseHistoryDto>;
  setAnalyticsEnabled(enabled: boolean): Promise<void>;
}

export function createSettingsRpc(client: RpcClient): SettingsRpc {
  return {
    getUpdateSettings() {
      return client.rpc('settings.get_update_settings', {  }, undefined, (data) => decodeUpdateSettingsDto(new FlatBufferReader(data)));
    },
    setReleaseChannel(channel) {
      return client.rpc('settings.set_release_channel', { channel }, buildSetReleaseChannel_Args);
    },
    checkForUpdates() {
      return client.rpc('settings.check_for_updates', {  }, undefined);
    },
    getReleaseHistory() {
      return client.rpc('settings.get_release_history', {  }, undefined, (data) => decodeReleaseHistoryDto(new FlatBufferReader(data)));
    },
    setAnalyticsEnabled(enabled) {
      return client.rpc('settings.set_analytics_enabled', { enabled }, buildSetAnalyticsEnabled_Args);
    },
  };
}

""";
    }
}
