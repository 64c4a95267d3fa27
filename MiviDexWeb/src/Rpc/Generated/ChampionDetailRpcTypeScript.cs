// GENERATED CODE. DO NOT EDIT.
namespace MiviDex.Web.Rpc.Generated
{
    public static class ChampionDetailRpcTypeScript
    {
        public const string Source = @"
// Auto-generated RPC client for championDetail
// DO NOT EDIT — regenerate from C# interface IChampionDetailRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface ChampionDetailRosterDto {
  players: ChampionDetailRosterEntryDto[];
}

export interface ChampionDetailRosterEntryDto {
  playerIndex: number;
  team: number;
  displayName: string;
  championName: string;
  championAlias: string;
}

export interface ChampionDetailStateDto {
  mode: string;
  manualPlayerIndex: number;
  resolvedPlayerIndex: number;
  activeRule: string;
  overlayVisible: boolean;
  rosterVersion: number;
}

function decodeChampionDetailRosterDto(r: FlatBufferReader): ChampionDetailRosterDto {
  return {
    players: r.readTableVector(0, decodeChampionDetailRosterEntryDto) ?? [],
  };
}

function decodeChampionDetailRosterEntryDto(r: FlatBufferReader): ChampionDetailRosterEntryDto {
  return {
    playerIndex: r.readInt(0),
    team: r.readInt(1),
    displayName: r.readString(2) ?? '',
    championName: r.readString(3) ?? '',
    championAlias: r.readString(4) ?? '',
  };
}

function decodeChampionDetailStateDto(r: FlatBufferReader): ChampionDetailStateDto {
  return {
    mode: r.readString(0) ?? '',
    manualPlayerIndex: r.readInt(1),
    resolvedPlayerIndex: r.readInt(2),
    activeRule: r.readString(3) ?? '',
    overlayVisible: r.readBool(4),
    rosterVersion: r.readInt(5),
  };
}

function buildChampionDetailRosterDto_Args(v: ChampionDetailRosterDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.players.map((e: any) => buildChampionDetailRosterEntryDto_Args(e)));
  return writer.finish(1);
}

function buildChampionDetailRosterEntryDto_Args(v: ChampionDetailRosterEntryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.playerIndex);
  writer.writeInt(1, v.team);
  writer.writeString(2, v.displayName);
  writer.writeString(3, v.championName);
  writer.writeString(4, v.championAlias);
  return writer.finish(5);
}

function buildChampionDetailStateDto_Args(v: ChampionDetailStateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.mode);
  writer.writeInt(1, v.manualPlayerIndex);
  writer.writeInt(2, v.resolvedPlayerIndex);
  writer.writeString(3, v.activeRule);
  writer.writeBool(4, v.overlayVisible);
  writer.writeInt(5, v.rosterVersion);
  return writer.finish(6);
}

export interface SetManualParams {
  playerIndex: number;
}

function buildSetManual_Args(v: SetManualParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeInt(0, v.playerIndex);
  return writer.finish(1);
}

export interface ChampionDetailRpc {
  getState(): Promise<ChampionDetailStateDto>;
  getRoster(): Promise<ChampionDetailRosterDto>;
  setAuto(): Promise<void>;
  setManual(playerIndex: number): Promise<void>;
  setHidden(): Promise<void>;
  subscribeState(): Promise<RpcSubscription<ChampionDetailStateDto>>;
}

export function createChampionDetailRpc(client: RpcClient): ChampionDetailRpc {
  return {
    getState() {
      return client.rpc('championDetail.get_state', {  }, undefined, (data) => decodeChampionDetailStateDto(new FlatBufferReader(data)));
    },
    getRoster() {
      return client.rpc('championDetail.get_roster', {  }, undefined, (data) => decodeChampionDetailRosterDto(new FlatBufferReader(data)));
    },
    setAuto() {
      return client.rpc('championDetail.set_auto', {  }, undefined);
    },
    setManual(playerIndex) {
      return client.rpc('championDetail.set_manual', { playerIndex }, buildSetManual_Args);
    },
    setHidden() {
      return client.rpc('championDetail.set_hidden', {  }, undefined);
    },
    subscribeState() {
      return client.subscribe('championDetail.subscribe_state', {  }, undefined, (data) => decodeChampionDetailStateDto(new FlatBufferReader(data)));
    },
  };
}
";
    }
}
