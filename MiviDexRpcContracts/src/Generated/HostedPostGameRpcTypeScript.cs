namespace MiviDex.Rpc.Contracts.Generated {
    public static class HostedPostGameRpcTypeScript {
        public const string Source = """

// Auto-generated RPC client for hostedpostgame
// DO NOT EDIT — regenerate from C# interface IHostedPostGameRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export enum HostedPickBanAction {
  Pick = 0,
  Ban = 1,
  LockIn = 2,
}

export enum HostedPostGameDataType {
  At14Min = 0,
  FullGame = 1,
}

export interface HostedClearPostGameDto {
  workspaceId: string;
  idempotencyKey: string;
  gameId: bigint;
  leaseEpoch: bigint;
}

export interface HostedMutationResultDto {
  success: boolean;
  workspaceSeq: bigint;
  entityId: bigint;
  entityRevision: bigint;
  conflictCode: string;
  message: string;
}

export interface HostedPickInGameDto {
  puuid: string;
  eventType: HostedPickBanAction;
  heroIdentifier: string;
  heroId: bigint;
  gameWon: boolean;
  laneIndex: number;
  kills: number;
  deaths: number;
  assists: number;
}

export interface HostedPlayerDeathDto {
  positionBlob: Uint8Array;
  gameTime: number;
  killerId: string;
  victimId: string;
  assisterBlob: Uint8Array;
}

export interface HostedPostGameDto {
  workspaceId: string;
  postGameId: bigint;
  gameId: bigint;
  dataType: HostedPostGameDataType;
  players: HostedPostGamePlayerDto[];
  teams: HostedPostGameTeamDto[];
  deaths: HostedPlayerDeathDto[];
  picks: HostedPickInGameDto[];
  revision: bigint;
  isDeleted: boolean;
}

export interface HostedPostGameListDto {
  postGames: HostedPostGameDto[];
}

export interface HostedPostGamePlayerDto {
  puuid: string;
  championIdentifier: string;
  teamSide: number;
  laneIndex: number;
  kills: number;
  deaths: number;
  assists: number;
  creepScore: number;
  visionScore: number;
  gold: number;
  damageDealt: number;
  physicalDamageDealt: number;
  magicDamageDealt: number;
  trueDamageDealt: number;
  damageTaken: number;
  physicalDamageTaken: number;
  magicDamageTaken: number;
  trueDamageTaken: number;
  wardsPlaced: number;
  wardsKilled: number;
  controlWardsPlaced: number;
  deepWardsPlaced: number;
  turretPlatesTaken: number;
  towersTaken: number;
  summonerSpell1Id: bigint;
  summonerSpell2Id: bigint;
  runeBlob: Uint8Array;
  historicBlob: Uint8Array;
}

export interface HostedPostGameTeamDto {
  teamId: bigint;
  teamSide: number;
  towers: number;
  turretPlates: number;
  grubs: number;
  riftHeralds: number;
  gold: number;
  kills: number;
  deaths: number;
  assists: number;
  historicBlob: Uint8Array;
}

export interface HostedStorePostGameDto {
  workspaceId: string;
  idempotencyKey: string;
  gameId: bigint;
  dataType: HostedPostGameDataType;
  players: HostedPostGamePlayerDto[];
  teams: HostedPostGameTeamDto[];
  deaths: HostedPlayerDeathDto[];
  picks: HostedPickInGameDto[];
  leaseEpoch: bigint;
}

function decodeHostedClearPostGameDto(r: FlatBufferReader): HostedClearPostGameDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    gameId: r.readLong(2),
    leaseEpoch: r.readLong(3),
  };
}

function decodeHostedMutationResultDto(r: FlatBufferReader): HostedMutationResultDto {
  return {
    success: r.readBool(0),
    workspaceSeq: r.readLong(1),
    entityId: r.readLong(2),
    entityRevision: r.readLong(3),
    conflictCode: r.readString(4) ?? '',
    message: r.readString(5) ?? '',
  };
}

function decodeHostedPickInGameDto(r: FlatBufferReader): HostedPickInGameDto {
  return {
    puuid: r.readString(0) ?? '',
    eventType: r.readInt(1) as HostedPickBanAction,
    heroIdentifier: r.readString(2) ?? '',
    heroId: r.readLong(3),
    gameWon: r.readBool(4),
    laneIndex: r.readInt(5),
    kills: r.readInt(6),
    deaths: r.readInt(7),
    assists: r.readInt(8),
  };
}

function decodeHostedPlayerDeathDto(r: FlatBufferReader): HostedPlayerDeathDto {
  return {
    positionBlob: r.readByteVector(0) ?? new Uint8Array(0),
    gameTime: r.readFloat(1),
    killerId: r.readString(2) ?? '',
    victimId: r.readString(3) ?? '',
    assisterBlob: r.readByteVector(4) ?? new Uint8Array(0),
  };
}

function decodeHostedPostGameDto(r: FlatBufferReader): HostedPostGameDto {
  return {
    workspaceId: r.readString(0) ?? '',
    postGameId: r.readLong(1),
    gameId: r.readLong(2),
    dataType: r.readInt(3) as HostedPostGameDataType,
    players: r.readTableVector(4, decodeHostedPostGamePlayerDto) ?? [],
    teams: r.readTableVector(5, decodeHostedPostGameTeamDto) ?? [],
    deaths: r.readTableVector(6, decodeHostedPlayerDeathDto) ?? [],
    picks: r.readTableVector(7, decodeHostedPickInGameDto) ?? [],
    revision: r.readLong(8),
    isDeleted: r.readBool(9),
  };
}

function decodeHostedPostGameListDto(r: FlatBufferReader): HostedPostGameListDto {
  return {
    postGames: r.readTableVector(0, decodeHostedPostGameDto) ?? [],
  };
}

function decodeHostedPostGamePlayerDto(r: FlatBufferReader): HostedPostGamePlayerDto {
  return {
    puuid: r.readString(0) ?? '',
    championIdentifier: r.readString(1) ?? '',
    teamSide: r.readInt(2),
    laneIndex: r.readInt(3),
    kills: r.readInt(4),
    deaths: r.readInt(5),
    assists: r.readInt(6),
    creepScore: r.readFloat(7),
    visionScore: r.readFloat(8),
    gold: r.readFloat(9),
    damageDealt: r.readFloat(10),
    physicalDamageDealt: r.readFloat(11),
    magicDamageDealt: r.readFloat(12),
    trueDamageDealt: r.readFloat(13),
    damageTaken: r.readFloat(14),
    physicalDamageTaken: r.readFloat(15),
    magicDamageTaken: r.readFloat(16),
    trueDamageTaken: r.readFloat(17),
    wardsPlaced: r.readInt(18),
    wardsKilled: r.readInt(19),
    controlWardsPlaced: r.readInt(20),
    deepWardsPlaced: r.readFloat(21),
    turretPlatesTaken: r.readInt(22),
    towersTaken: r.readInt(23),
    summonerSpell1Id: r.readLong(24),
    summonerSpell2Id: r.readLong(25),
    runeBlob: r.readByteVector(26) ?? new Uint8Array(0),
    historicBlob: r.readByteVector(27) ?? new Uint8Array(0),
  };
}

function decodeHostedPostGameTeamDto(r: FlatBufferReader): HostedPostGameTeamDto {
  return {
    teamId: r.readLong(0),
    teamSide: r.readInt(1),
    towers: r.readInt(2),
    turretPlates: r.readInt(3),
    grubs: r.readInt(4),
    riftHeralds: r.readInt(5),
    gold: r.readFloat(6),
    kills: r.readInt(7),
    deaths: r.readInt(8),
    assists: r.readInt(9),
    historicBlob: r.readByteVector(10) ?? new Uint8Array(0),
  };
}

function decodeHostedStorePostGameDto(r: FlatBufferReader): HostedStorePostGameDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    gameId: r.readLong(2),
    dataType: r.readInt(3) as HostedPostGameDataType,
    players: r.readTableVector(4, decodeHostedPostGamePlayerDto) ?? [],
    teams: r.readTableVector(5, decodeHostedPostGameTeamDto) ?? [],
    deaths: r.readTableVector(6, decodeHostedPlayerDeathDto) ?? [],
    picks: r.readTableVector(7, decodeHostedPickInGameDto) ?? [],
    leaseEpoch: r.readLong(8),
  };
}

function buildHostedClearPostGameDto_Args(v: HostedClearPostGameDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.gameId);
  writer.writeLong(3, v.leaseEpoch);
  return writer.finish(4);
}

function buildHostedMutationResultDto_Args(v: HostedMutationResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeLong(1, v.workspaceSeq);
  writer.writeLong(2, v.entityId);
  writer.writeLong(3, v.entityRevision);
  writer.writeString(4, v.conflictCode);
  writer.writeString(5, v.message);
  return writer.finish(6);
}

function buildHostedPickInGameDto_Args(v: HostedPickInGameDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.puuid);
  writer.writeInt(1, v.eventType);
  writer.writeString(2, v.heroIdentifier);
  writer.writeLong(3, v.heroId);
  writer.writeBool(4, v.gameWon);
  writer.writeInt(5, v.laneIndex);
  writer.writeInt(6, v.kills);
  writer.writeInt(7, v.deaths);
  writer.writeInt(8, v.assists);
  return writer.finish(9);
}

function buildHostedPlayerDeathDto_Args(v: HostedPlayerDeathDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeByteVector(0, v.positionBlob);
  writer.writeFloat(1, v.gameTime);
  writer.writeString(2, v.killerId);
  writer.writeString(3, v.victimId);
  writer.writeByteVector(4, v.assisterBlob);
  return writer.finish(5);
}

function buildHostedPostGameDto_Args(v: HostedPostGameDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.postGameId);
  writer.writeLong(2, v.gameId);
  writer.writeInt(3, v.dataType);
  writer.writeTableVector(4, v.players.map((e: any) => buildHostedPostGamePlayerDto_Args(e)));
  writer.writeTableVector(5, v.teams.map((e: any) => buildHostedPostGameTeamDto_Args(e)));
  writer.writeTableVector(6, v.deaths.map((e: any) => buildHostedPlayerDeathDto_Args(e)));
  writer.writeTableVector(7, v.picks.map((e: any) => buildHostedPickInGameDto_Args(e)));
  writer.writeLong(8, v.revision);
  writer.writeBool(9, v.isDeleted);
  return writer.finish(10);
}

function buildHostedPostGameListDto_Args(v: HostedPostGameListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.postGames.map((e: any) => buildHostedPostGameDto_Args(e)));
  return writer.finish(1);
}

function buildHostedPostGamePlayerDto_Args(v: HostedPostGamePlayerDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.puuid);
  writer.writeString(1, v.championIdentifier);
  writer.writeInt(2, v.teamSide);
  writer.writeInt(3, v.laneIndex);
  writer.writeInt(4, v.kills);
  writer.writeInt(5, v.deaths);
  writer.writeInt(6, v.assists);
  writer.writeFloat(7, v.creepScore);
  writer.writeFloat(8, v.visionScore);
  writer.writeFloat(9, v.gold);
  writer.writeFloat(10, v.damageDealt);
  writer.writeFloat(11, v.physicalDamageDealt);
  writer.writeFloat(12, v.magicDamageDealt);
  writer.writeFloat(13, v.trueDamageDealt);
  writer.writeFloat(14, v.damageTaken);
  writer.writeFloat(15, v.physicalDamageTaken);
  writer.writeFloat(16, v.magicDamageTaken);
  writer.writeFloat(17, v.trueDamageTaken);
  writer.writeInt(18, v.wardsPlaced);
  writer.writeInt(19, v.wardsKilled);
  writer.writeInt(20, v.controlWardsPlaced);
  writer.writeFloat(21, v.deepWardsPlaced);
  writer.writeInt(22, v.turretPlatesTaken);
  writer.writeInt(23, v.towersTaken);
  writer.writeLong(24, v.summonerSpell1Id);
  writer.writeLong(25, v.summonerSpell2Id);
  writer.writeByteVector(26, v.runeBlob);
  writer.writeByteVector(27, v.historicBlob);
  return writer.finish(28);
}

function buildHostedPostGameTeamDto_Args(v: HostedPostGameTeamDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeLong(0, v.teamId);
  writer.writeInt(1, v.teamSide);
  writer.writeInt(2, v.towers);
  writer.writeInt(3, v.turretPlates);
  writer.writeInt(4, v.grubs);
  writer.writeInt(5, v.riftHeralds);
  writer.writeFloat(6, v.gold);
  writer.writeInt(7, v.kills);
  writer.writeInt(8, v.deaths);
  writer.writeInt(9, v.assists);
  writer.writeByteVector(10, v.historicBlob);
  return writer.finish(11);
}

function buildHostedStorePostGameDto_Args(v: HostedStorePostGameDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.gameId);
  writer.writeInt(3, v.dataType);
  writer.writeTableVector(4, v.players.map((e: any) => buildHostedPostGamePlayerDto_Args(e)));
  writer.writeTableVector(5, v.teams.map((e: any) => buildHostedPostGameTeamDto_Args(e)));
  writer.writeTableVector(6, v.deaths.map((e: any) => buildHostedPlayerDeathDto_Args(e)));
  writer.writeTableVector(7, v.picks.map((e: any) => buildHostedPickInGameDto_Args(e)));
  writer.writeLong(8, v.leaseEpoch);
  return writer.finish(9);
}

export interface ListPostGamesParams {
  workspaceId: string;
}

export interface StorePostGameParams {
  command: HostedStorePostGameDto;
}

export interface ClearPostGameParams {
  command: HostedClearPostGameDto;
}

function buildListPostGames_Args(v: ListPostGamesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildStorePostGame_Args(v: StorePostGameParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedStorePostGameDto_Args(v.command));
  return writer.finish(1);
}

function buildClearPostGame_Args(v: ClearPostGameParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedClearPostGameDto_Args(v.command));
  return writer.finish(1);
}

export interface HostedpostgameRpc {
  listPostGames(workspaceId: string): Promise<HostedPostGameListDto>;
  storePostGame(command: HostedStorePostGameDto): Promise<HostedMutationResultDto>;
  clearPostGame(command: HostedClearPostGameDto): Promise<HostedMutationResultDto>;
}

export function createHostedpostgameRpc(client: RpcClient): HostedpostgameRpc {
  return {
    listPostGames(workspaceId) {
      return client.rpc('hostedpostgame.list_post_games', { workspaceId }, buildListPostGames_Args, (data) => decodeHostedPostGameListDto(new FlatBufferReader(data)));
    },
    storePostGame(command) {
      return client.rpc('hostedpostgame.store_post_game', { command }, buildStorePostGame_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    clearPostGame(command) {
      return client.rpc('hostedpostgame.clear_post_game', { command }, buildClearPostGame_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
  };
}

""";
    }
}
