namespace MiviDex.Rpc.Contracts.Generated;

public static class HostedGameRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for hostedgame
// DO NOT EDIT — regenerate from C# interface IHostedGameRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@bluebottle/rpc';
import type { RpcSubscription } from '@bluebottle/rpc';

export enum HostedRuleSet {
  Standard = 0,
  PartialFearless = 1,
  Fearless = 2,
}

export interface HostedGameActivateDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  gameId: bigint;
  isActive: boolean;
  leaseEpoch: bigint;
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

export interface HostedGameListDto {
  games: HostedGameDto[];
}

export interface HostedGameSidesDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  gameId: bigint;
  teams: HostedGameTeamDto[];
  leaseEpoch: bigint;
}

export interface HostedGameTeamDto {
  teamId: bigint;
  position: number;
}

export interface HostedGameUpdateDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  gameId: bigint;
  patch: string;
  gameTimeSeconds: number;
  isComplete: boolean;
  gameDateTicks: bigint;
  leaseEpoch: bigint;
}

export interface HostedGameWinnerDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  gameId: bigint;
  winnerTeamId: bigint;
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

function decodeHostedGameActivateDto(r: FlatBufferReader): HostedGameActivateDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    gameId: r.readLong(3),
    isActive: r.readBool(4),
    leaseEpoch: r.readLong(5),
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

function decodeHostedGameListDto(r: FlatBufferReader): HostedGameListDto {
  return {
    games: r.readTableVector(0, decodeHostedGameDto) ?? [],
  };
}

function decodeHostedGameSidesDto(r: FlatBufferReader): HostedGameSidesDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    gameId: r.readLong(3),
    teams: r.readTableVector(4, decodeHostedGameTeamDto) ?? [],
    leaseEpoch: r.readLong(5),
  };
}

function decodeHostedGameTeamDto(r: FlatBufferReader): HostedGameTeamDto {
  return {
    teamId: r.readLong(0),
    position: r.readInt(1),
  };
}

function decodeHostedGameUpdateDto(r: FlatBufferReader): HostedGameUpdateDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    gameId: r.readLong(3),
    patch: r.readString(4) ?? '',
    gameTimeSeconds: r.readFloat(5),
    isComplete: r.readBool(6),
    gameDateTicks: r.readLong(7),
    leaseEpoch: r.readLong(8),
  };
}

function decodeHostedGameWinnerDto(r: FlatBufferReader): HostedGameWinnerDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    gameId: r.readLong(3),
    winnerTeamId: r.readLong(4),
    leaseEpoch: r.readLong(5),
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

function buildHostedGameActivateDto_Args(v: HostedGameActivateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.gameId);
  writer.writeBool(4, v.isActive);
  writer.writeLong(5, v.leaseEpoch);
  return writer.finish(6);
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

function buildHostedGameListDto_Args(v: HostedGameListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.games.map((e: any) => buildHostedGameDto_Args(e)));
  return writer.finish(1);
}

function buildHostedGameSidesDto_Args(v: HostedGameSidesDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.gameId);
  writer.writeTableVector(4, v.teams.map((e: any) => buildHostedGameTeamDto_Args(e)));
  writer.writeLong(5, v.leaseEpoch);
  return writer.finish(6);
}

function buildHostedGameTeamDto_Args(v: HostedGameTeamDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeLong(0, v.teamId);
  writer.writeInt(1, v.position);
  return writer.finish(2);
}

function buildHostedGameUpdateDto_Args(v: HostedGameUpdateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.gameId);
  writer.writeString(4, v.patch);
  writer.writeFloat(5, v.gameTimeSeconds);
  writer.writeBool(6, v.isComplete);
  writer.writeLong(7, v.gameDateTicks);
  writer.writeLong(8, v.leaseEpoch);
  return writer.finish(9);
}

function buildHostedGameWinnerDto_Args(v: HostedGameWinnerDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.gameId);
  writer.writeLong(4, v.winnerTeamId);
  writer.writeLong(5, v.leaseEpoch);
  return writer.finish(6);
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

export interface ListGamesParams {
  workspaceId: string;
}

export interface SetGameWinnerParams {
  command: HostedGameWinnerDto;
}

export interface SwapGameSidesParams {
  command: HostedGameSidesDto;
}

export interface UpdateGameParams {
  command: HostedGameUpdateDto;
}

export interface SetGameActiveParams {
  command: HostedGameActivateDto;
}

function buildListGames_Args(v: ListGamesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildSetGameWinner_Args(v: SetGameWinnerParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedGameWinnerDto_Args(v.command));
  return writer.finish(1);
}

function buildSwapGameSides_Args(v: SwapGameSidesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedGameSidesDto_Args(v.command));
  return writer.finish(1);
}

function buildUpdateGame_Args(v: UpdateGameParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedGameUpdateDto_Args(v.command));
  return writer.finish(1);
}

function buildSetGameActive_Args(v: SetGameActiveParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedGameActivateDto_Args(v.command));
  return writer.finish(1);
}

export interface HostedgameRpc {
  listGames(workspaceId: string): Promise<HostedGameListDto>;
  setGameWinner(command: HostedGameWinnerDto): Promise<HostedMutationResultDto>;
  swapGameSides(command: HostedGameSidesDto): Promise<HostedMutationResultDto>;
  updateGame(command: HostedGameUpdateDto): Promise<HostedMutationResultDto>;
  setGameActive(command: HostedGameActivateDto): Promise<HostedMutationResultDto>;
}

export function createHostedgameRpc(client: RpcClient): HostedgameRpc {
  return {
    listGames(workspaceId) {
      return client.rpc('hostedgame.list_games', { workspaceId }, buildListGames_Args, (data) => decodeHostedGameListDto(new FlatBufferReader(data)));
    },
    setGameWinner(command) {
      return client.rpc('hostedgame.set_game_winner', { command }, buildSetGameWinner_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    swapGameSides(command) {
      return client.rpc('hostedgame.swap_game_sides', { command }, buildSwapGameSides_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    updateGame(command) {
      return client.rpc('hostedgame.update_game', { command }, buildUpdateGame_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    setGameActive(command) {
      return client.rpc('hostedgame.set_game_active', { command }, buildSetGameActive_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
