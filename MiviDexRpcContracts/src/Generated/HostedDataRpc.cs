namespace MiviDex.Rpc.Contracts.Generated;

public static class HostedDataRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for hosteddata
// DO NOT EDIT — regenerate from C# interface IHostedDataRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export enum HostedMatchLifecycle {
  Scheduled = 0,
  Active = 1,
  Completed = 2,
  Abandoned = 3,
}

export enum HostedPickBanAction {
  Pick = 0,
  Ban = 1,
  LockIn = 2,
}

export enum HostedPostGameDataType {
  At14Min = 0,
  FullGame = 1,
}

export enum HostedRuleSet {
  Standard = 0,
  PartialFearless = 1,
  Fearless = 2,
}

export enum HostedTeamMemberRole {
  Unknown = 0,
  Player = 1,
  Coach = 2,
  Manager = 3,
  Analyst = 4,
  Substitute = 5,
}

export interface HostedAssetDto {
  workspaceId: string;
  assetId: bigint;
  contentHash: string;
  mimeType: string;
  sizeBytes: bigint;
  revision: bigint;
  isDeleted: boolean;
}

export interface HostedChangeDto {
  workspaceId: string;
  seq: bigint;
  entityType: string;
  entityId: bigint;
  operation: string;
  revision: bigint;
  actorUserId: string;
  payloadJson: string;
}

export interface HostedDraftEventDto {
  workspaceId: string;
  eventId: bigint;
  gameId: bigint;
  actorPuuid: string;
  targetActorId: string;
  eventType: HostedPickBanAction;
  heroIdentifier: string;
  heroId: number;
  eventTimeTicks: bigint;
  teamId: bigint;
  revision: bigint;
  isDeleted: boolean;
}

export interface HostedGameDto {
  workspaceId: string;
  gameId: bigint;
  matchId: bigint;
  gameNumber: number;
  gameWinnerId: bigint;
  isActive: boolean;
  isComplete: boolean;
  gameTimeSeconds: number;
  gameDateTicks: bigint;
  ruleSet: HostedRuleSet;
  patch: string;
  teams: HostedGameTeamDto[];
  revision: bigint;
  isDeleted: boolean;
}

export interface HostedGameTeamDto {
  teamId: bigint;
  position: number;
}

export interface HostedMatchDto {
  workspaceId: string;
  matchId: bigint;
  seasonId: bigint;
  winnerId: bigint;
  isActive: boolean;
  bestOf: number;
  nextMatchId: bigint;
  winnerNextMatchId: bigint;
  loserNextMatchId: bigint;
  name: string;
  dateTicks: bigint;
  lifecycleState: HostedMatchLifecycle;
  ruleSet: HostedRuleSet;
  onStage: boolean;
  teams: HostedMatchTeamDto[];
  revision: bigint;
  isDeleted: boolean;
}

export interface HostedMatchTeamDto {
  teamId: bigint;
  stagePosition: number;
}

export interface HostedMemberDto {
  workspaceId: string;
  memberId: bigint;
  teamId: bigint;
  alias: string;
  puuid: string;
  isActive: boolean;
  tag: string;
  iconAssetId: string;
  role: HostedTeamMemberRole;
  familyName: string;
  givenName: string;
  displayName: string;
  videoStreamUrl: string;
  revision: bigint;
  isDeleted: boolean;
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

export interface HostedSeasonDto {
  workspaceId: string;
  seasonId: bigint;
  name: string;
  isActive: boolean;
  startDateTicks: bigint;
  endDateTicks: bigint;
  iconAssetId: string;
  teamIds: bigint[];
  revision: bigint;
  isDeleted: boolean;
}

export interface HostedSnapshotDto {
  workspaceSeq: bigint;
  teams: HostedTeamDto[];
  members: HostedMemberDto[];
  seasons: HostedSeasonDto[];
  teamSeasonScores: HostedTeamSeasonScoreDto[];
  matches: HostedMatchDto[];
  games: HostedGameDto[];
  draftEvents: HostedDraftEventDto[];
  postGames: HostedPostGameDto[];
  assets: HostedAssetDto[];
}

export interface HostedSubscribeArgsDto {
  workspaceId: string;
  sinceSeq: bigint;
}

export interface HostedTeamDto {
  workspaceId: string;
  teamId: bigint;
  name: string;
  tag: string;
  description: string;
  iconAssetId: string;
  isActive: boolean;
  primaryColor: number;
  secondaryColor: number;
  tertiaryColor: number;
  backgroundColor: number;
  revision: bigint;
  isDeleted: boolean;
}

export interface HostedTeamSeasonScoreDto {
  workspaceId: string;
  seasonId: bigint;
  teamId: bigint;
  wins: bigint;
  losses: bigint;
  revision: bigint;
}

function decodeHostedAssetDto(r: FlatBufferReader): HostedAssetDto {
  return {
    workspaceId: r.readString(0) ?? '',
    assetId: r.readLong(1),
    contentHash: r.readString(2) ?? '',
    mimeType: r.readString(3) ?? '',
    sizeBytes: r.readLong(4),
    revision: r.readLong(5),
    isDeleted: r.readBool(6),
  };
}

function decodeHostedChangeDto(r: FlatBufferReader): HostedChangeDto {
  return {
    workspaceId: r.readString(0) ?? '',
    seq: r.readLong(1),
    entityType: r.readString(2) ?? '',
    entityId: r.readLong(3),
    operation: r.readString(4) ?? '',
    revision: r.readLong(5),
    actorUserId: r.readString(6) ?? '',
    payloadJson: r.readString(7) ?? '',
  };
}

function decodeHostedDraftEventDto(r: FlatBufferReader): HostedDraftEventDto {
  return {
    workspaceId: r.readString(0) ?? '',
    eventId: r.readLong(1),
    gameId: r.readLong(2),
    actorPuuid: r.readString(3) ?? '',
    targetActorId: r.readString(4) ?? '',
    eventType: r.readInt(5) as HostedPickBanAction,
    heroIdentifier: r.readString(6) ?? '',
    heroId: r.readInt(7),
    eventTimeTicks: r.readLong(8),
    teamId: r.readLong(9),
    revision: r.readLong(10),
    isDeleted: r.readBool(11),
  };
}

function decodeHostedGameDto(r: FlatBufferReader): HostedGameDto {
  return {
    workspaceId: r.readString(0) ?? '',
    gameId: r.readLong(1),
    matchId: r.readLong(2),
    gameNumber: r.readInt(3),
    gameWinnerId: r.readLong(4),
    isActive: r.readBool(5),
    isComplete: r.readBool(6),
    gameTimeSeconds: r.readFloat(7),
    gameDateTicks: r.readLong(8),
    ruleSet: r.readInt(9) as HostedRuleSet,
    patch: r.readString(10) ?? '',
    teams: r.readTableVector(11, decodeHostedGameTeamDto) ?? [],
    revision: r.readLong(12),
    isDeleted: r.readBool(13),
  };
}

function decodeHostedGameTeamDto(r: FlatBufferReader): HostedGameTeamDto {
  return {
    teamId: r.readLong(0),
    position: r.readInt(1),
  };
}

function decodeHostedMatchDto(r: FlatBufferReader): HostedMatchDto {
  return {
    workspaceId: r.readString(0) ?? '',
    matchId: r.readLong(1),
    seasonId: r.readLong(2),
    winnerId: r.readLong(3),
    isActive: r.readBool(4),
    bestOf: r.readInt(5),
    nextMatchId: r.readLong(6),
    winnerNextMatchId: r.readLong(7),
    loserNextMatchId: r.readLong(8),
    name: r.readString(9) ?? '',
    dateTicks: r.readLong(10),
    lifecycleState: r.readInt(11) as HostedMatchLifecycle,
    ruleSet: r.readInt(12) as HostedRuleSet,
    onStage: r.readBool(13),
    teams: r.readTableVector(14, decodeHostedMatchTeamDto) ?? [],
    revision: r.readLong(15),
    isDeleted: r.readBool(16),
  };
}

function decodeHostedMatchTeamDto(r: FlatBufferReader): HostedMatchTeamDto {
  return {
    teamId: r.readLong(0),
    stagePosition: r.readInt(1),
  };
}

function decodeHostedMemberDto(r: FlatBufferReader): HostedMemberDto {
  return {
    workspaceId: r.readString(0) ?? '',
    memberId: r.readLong(1),
    teamId: r.readLong(2),
    alias: r.readString(3) ?? '',
    puuid: r.readString(4) ?? '',
    isActive: r.readBool(5),
    tag: r.readString(6) ?? '',
    iconAssetId: r.readString(7) ?? '',
    role: r.readInt(8) as HostedTeamMemberRole,
    familyName: r.readString(9) ?? '',
    givenName: r.readString(10) ?? '',
    displayName: r.readString(11) ?? '',
    videoStreamUrl: r.readString(12) ?? '',
    revision: r.readLong(13),
    isDeleted: r.readBool(14),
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

function decodeHostedSeasonDto(r: FlatBufferReader): HostedSeasonDto {
  return {
    workspaceId: r.readString(0) ?? '',
    seasonId: r.readLong(1),
    name: r.readString(2) ?? '',
    isActive: r.readBool(3),
    startDateTicks: r.readLong(4),
    endDateTicks: r.readLong(5),
    iconAssetId: r.readString(6) ?? '',
    teamIds: r.readLongVector(7) ?? [],
    revision: r.readLong(8),
    isDeleted: r.readBool(9),
  };
}

function decodeHostedSnapshotDto(r: FlatBufferReader): HostedSnapshotDto {
  return {
    workspaceSeq: r.readLong(0),
    teams: r.readTableVector(1, decodeHostedTeamDto) ?? [],
    members: r.readTableVector(2, decodeHostedMemberDto) ?? [],
    seasons: r.readTableVector(3, decodeHostedSeasonDto) ?? [],
    teamSeasonScores: r.readTableVector(4, decodeHostedTeamSeasonScoreDto) ?? [],
    matches: r.readTableVector(5, decodeHostedMatchDto) ?? [],
    games: r.readTableVector(6, decodeHostedGameDto) ?? [],
    draftEvents: r.readTableVector(7, decodeHostedDraftEventDto) ?? [],
    postGames: r.readTableVector(8, decodeHostedPostGameDto) ?? [],
    assets: r.readTableVector(9, decodeHostedAssetDto) ?? [],
  };
}

function decodeHostedSubscribeArgsDto(r: FlatBufferReader): HostedSubscribeArgsDto {
  return {
    workspaceId: r.readString(0) ?? '',
    sinceSeq: r.readLong(1),
  };
}

function decodeHostedTeamDto(r: FlatBufferReader): HostedTeamDto {
  return {
    workspaceId: r.readString(0) ?? '',
    teamId: r.readLong(1),
    name: r.readString(2) ?? '',
    tag: r.readString(3) ?? '',
    description: r.readString(4) ?? '',
    iconAssetId: r.readString(5) ?? '',
    isActive: r.readBool(6),
    primaryColor: r.readInt(7),
    secondaryColor: r.readInt(8),
    tertiaryColor: r.readInt(9),
    backgroundColor: r.readInt(10),
    revision: r.readLong(11),
    isDeleted: r.readBool(12),
  };
}

function decodeHostedTeamSeasonScoreDto(r: FlatBufferReader): HostedTeamSeasonScoreDto {
  return {
    workspaceId: r.readString(0) ?? '',
    seasonId: r.readLong(1),
    teamId: r.readLong(2),
    wins: r.readLong(3),
    losses: r.readLong(4),
    revision: r.readLong(5),
  };
}

function buildHostedAssetDto_Args(v: HostedAssetDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.assetId);
  writer.writeString(2, v.contentHash);
  writer.writeString(3, v.mimeType);
  writer.writeLong(4, v.sizeBytes);
  writer.writeLong(5, v.revision);
  writer.writeBool(6, v.isDeleted);
  return writer.finish(7);
}

function buildHostedChangeDto_Args(v: HostedChangeDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.seq);
  writer.writeString(2, v.entityType);
  writer.writeLong(3, v.entityId);
  writer.writeString(4, v.operation);
  writer.writeLong(5, v.revision);
  writer.writeString(6, v.actorUserId);
  writer.writeString(7, v.payloadJson);
  return writer.finish(8);
}

function buildHostedDraftEventDto_Args(v: HostedDraftEventDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.eventId);
  writer.writeLong(2, v.gameId);
  writer.writeString(3, v.actorPuuid);
  writer.writeString(4, v.targetActorId);
  writer.writeInt(5, v.eventType);
  writer.writeString(6, v.heroIdentifier);
  writer.writeInt(7, v.heroId);
  writer.writeLong(8, v.eventTimeTicks);
  writer.writeLong(9, v.teamId);
  writer.writeLong(10, v.revision);
  writer.writeBool(11, v.isDeleted);
  return writer.finish(12);
}

function buildHostedGameDto_Args(v: HostedGameDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.gameId);
  writer.writeLong(2, v.matchId);
  writer.writeInt(3, v.gameNumber);
  writer.writeLong(4, v.gameWinnerId);
  writer.writeBool(5, v.isActive);
  writer.writeBool(6, v.isComplete);
  writer.writeFloat(7, v.gameTimeSeconds);
  writer.writeLong(8, v.gameDateTicks);
  writer.writeInt(9, v.ruleSet);
  writer.writeString(10, v.patch);
  writer.writeTableVector(11, v.teams.map((e: any) => buildHostedGameTeamDto_Args(e)));
  writer.writeLong(12, v.revision);
  writer.writeBool(13, v.isDeleted);
  return writer.finish(14);
}

function buildHostedGameTeamDto_Args(v: HostedGameTeamDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeLong(0, v.teamId);
  writer.writeInt(1, v.position);
  return writer.finish(2);
}

function buildHostedMatchDto_Args(v: HostedMatchDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.matchId);
  writer.writeLong(2, v.seasonId);
  writer.writeLong(3, v.winnerId);
  writer.writeBool(4, v.isActive);
  writer.writeInt(5, v.bestOf);
  writer.writeLong(6, v.nextMatchId);
  writer.writeLong(7, v.winnerNextMatchId);
  writer.writeLong(8, v.loserNextMatchId);
  writer.writeString(9, v.name);
  writer.writeLong(10, v.dateTicks);
  writer.writeInt(11, v.lifecycleState);
  writer.writeInt(12, v.ruleSet);
  writer.writeBool(13, v.onStage);
  writer.writeTableVector(14, v.teams.map((e: any) => buildHostedMatchTeamDto_Args(e)));
  writer.writeLong(15, v.revision);
  writer.writeBool(16, v.isDeleted);
  return writer.finish(17);
}

function buildHostedMatchTeamDto_Args(v: HostedMatchTeamDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeLong(0, v.teamId);
  writer.writeInt(1, v.stagePosition);
  return writer.finish(2);
}

function buildHostedMemberDto_Args(v: HostedMemberDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.memberId);
  writer.writeLong(2, v.teamId);
  writer.writeString(3, v.alias);
  writer.writeString(4, v.puuid);
  writer.writeBool(5, v.isActive);
  writer.writeString(6, v.tag);
  writer.writeString(7, v.iconAssetId);
  writer.writeInt(8, v.role);
  writer.writeString(9, v.familyName);
  writer.writeString(10, v.givenName);
  writer.writeString(11, v.displayName);
  writer.writeString(12, v.videoStreamUrl);
  writer.writeLong(13, v.revision);
  writer.writeBool(14, v.isDeleted);
  return writer.finish(15);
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

function buildHostedSeasonDto_Args(v: HostedSeasonDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.seasonId);
  writer.writeString(2, v.name);
  writer.writeBool(3, v.isActive);
  writer.writeLong(4, v.startDateTicks);
  writer.writeLong(5, v.endDateTicks);
  writer.writeString(6, v.iconAssetId);
  writer.writeLongVector(7, v.teamIds);
  writer.writeLong(8, v.revision);
  writer.writeBool(9, v.isDeleted);
  return writer.finish(10);
}

function buildHostedSnapshotDto_Args(v: HostedSnapshotDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeLong(0, v.workspaceSeq);
  writer.writeTableVector(1, v.teams.map((e: any) => buildHostedTeamDto_Args(e)));
  writer.writeTableVector(2, v.members.map((e: any) => buildHostedMemberDto_Args(e)));
  writer.writeTableVector(3, v.seasons.map((e: any) => buildHostedSeasonDto_Args(e)));
  writer.writeTableVector(4, v.teamSeasonScores.map((e: any) => buildHostedTeamSeasonScoreDto_Args(e)));
  writer.writeTableVector(5, v.matches.map((e: any) => buildHostedMatchDto_Args(e)));
  writer.writeTableVector(6, v.games.map((e: any) => buildHostedGameDto_Args(e)));
  writer.writeTableVector(7, v.draftEvents.map((e: any) => buildHostedDraftEventDto_Args(e)));
  writer.writeTableVector(8, v.postGames.map((e: any) => buildHostedPostGameDto_Args(e)));
  writer.writeTableVector(9, v.assets.map((e: any) => buildHostedAssetDto_Args(e)));
  return writer.finish(10);
}

function buildHostedSubscribeArgsDto_Args(v: HostedSubscribeArgsDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.sinceSeq);
  return writer.finish(2);
}

function buildHostedTeamDto_Args(v: HostedTeamDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.teamId);
  writer.writeString(2, v.name);
  writer.writeString(3, v.tag);
  writer.writeString(4, v.description);
  writer.writeString(5, v.iconAssetId);
  writer.writeBool(6, v.isActive);
  writer.writeInt(7, v.primaryColor);
  writer.writeInt(8, v.secondaryColor);
  writer.writeInt(9, v.tertiaryColor);
  writer.writeInt(10, v.backgroundColor);
  writer.writeLong(11, v.revision);
  writer.writeBool(12, v.isDeleted);
  return writer.finish(13);
}

function buildHostedTeamSeasonScoreDto_Args(v: HostedTeamSeasonScoreDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.seasonId);
  writer.writeLong(2, v.teamId);
  writer.writeLong(3, v.wins);
  writer.writeLong(4, v.losses);
  writer.writeLong(5, v.revision);
  return writer.finish(6);
}

export interface GetSnapshotParams {
  workspaceId: string;
}

export interface SubscribeChangesParams {
  args: HostedSubscribeArgsDto;
}

function buildGetSnapshot_Args(v: GetSnapshotParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildSubscribeChanges_Args(v: SubscribeChangesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedSubscribeArgsDto_Args(v.args));
  return writer.finish(1);
}

export interface HosteddataRpc {
  getSnapshot(workspaceId: string): Promise<HostedSnapshotDto>;
  subscribeChanges(args: HostedSubscribeArgsDto): Promise<RpcSubscription<HostedChangeDto>>;
}

export function createHosteddataRpc(client: RpcClient): HosteddataRpc {
  return {
    getSnapshot(workspaceId) {
      return client.rpc('hosteddata.get_snapshot', { workspaceId }, buildGetSnapshot_Args, (data) => decodeHostedSnapshotDto(new FlatBufferReader(data)));
    },
    subscribeChanges(args) {
      return client.subscribe('hosteddata.subscribe_changes', { args }, buildSubscribeChanges_Args, (data) => decodeHostedChangeDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
