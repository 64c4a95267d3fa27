namespace MiviDex.Rpc.Contracts.Generated;

public static class HostedMatchRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for hostedmatch
// DO NOT EDIT — regenerate from C# interface IHostedMatchRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export enum HostedMatchLifecycle {
  Scheduled = 0,
  Active = 1,
  Completed = 2,
  Abandoned = 3,
}

export enum HostedRuleSet {
  Standard = 0,
  PartialFearless = 1,
  Fearless = 2,
}

export interface HostedMatchActivateDto {
  workspaceId: string;
  idempotencyKey: string;
  matchId: bigint;
}

export interface HostedMatchCommandDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  matchId: bigint;
  seasonId: bigint;
  bestOf: number;
  name: string;
  dateTicks: bigint;
  ruleSet: HostedRuleSet;
  onStage: boolean;
  nextMatchId: bigint;
  winnerNextMatchId: bigint;
  loserNextMatchId: bigint;
  teams: HostedMatchTeamDto[];
}

export interface HostedMatchDeleteArgsDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  matchId: bigint;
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

export interface HostedMatchListDto {
  matches: HostedMatchDto[];
}

export interface HostedMatchTeamDto {
  teamId: bigint;
  stagePosition: number;
}

export interface HostedMutationResultDto {
  success: boolean;
  workspaceSeq: bigint;
  entityId: bigint;
  entityRevision: bigint;
  conflictCode: string;
  message: string;
}

function decodeHostedMatchActivateDto(r: FlatBufferReader): HostedMatchActivateDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    matchId: r.readLong(2),
  };
}

function decodeHostedMatchCommandDto(r: FlatBufferReader): HostedMatchCommandDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    matchId: r.readLong(3),
    seasonId: r.readLong(4),
    bestOf: r.readInt(5),
    name: r.readString(6) ?? '',
    dateTicks: r.readLong(7),
    ruleSet: r.readInt(8) as HostedRuleSet,
    onStage: r.readBool(9),
    nextMatchId: r.readLong(10),
    winnerNextMatchId: r.readLong(11),
    loserNextMatchId: r.readLong(12),
    teams: r.readTableVector(13, decodeHostedMatchTeamDto) ?? [],
  };
}

function decodeHostedMatchDeleteArgsDto(r: FlatBufferReader): HostedMatchDeleteArgsDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    matchId: r.readLong(3),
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

function decodeHostedMatchListDto(r: FlatBufferReader): HostedMatchListDto {
  return {
    matches: r.readTableVector(0, decodeHostedMatchDto) ?? [],
  };
}

function decodeHostedMatchTeamDto(r: FlatBufferReader): HostedMatchTeamDto {
  return {
    teamId: r.readLong(0),
    stagePosition: r.readInt(1),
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

function buildHostedMatchActivateDto_Args(v: HostedMatchActivateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.matchId);
  return writer.finish(3);
}

function buildHostedMatchCommandDto_Args(v: HostedMatchCommandDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.matchId);
  writer.writeLong(4, v.seasonId);
  writer.writeInt(5, v.bestOf);
  writer.writeString(6, v.name);
  writer.writeLong(7, v.dateTicks);
  writer.writeInt(8, v.ruleSet);
  writer.writeBool(9, v.onStage);
  writer.writeLong(10, v.nextMatchId);
  writer.writeLong(11, v.winnerNextMatchId);
  writer.writeLong(12, v.loserNextMatchId);
  writer.writeTableVector(13, v.teams.map((e: any) => buildHostedMatchTeamDto_Args(e)));
  return writer.finish(14);
}

function buildHostedMatchDeleteArgsDto_Args(v: HostedMatchDeleteArgsDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.matchId);
  return writer.finish(4);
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

function buildHostedMatchListDto_Args(v: HostedMatchListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.matches.map((e: any) => buildHostedMatchDto_Args(e)));
  return writer.finish(1);
}

function buildHostedMatchTeamDto_Args(v: HostedMatchTeamDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeLong(0, v.teamId);
  writer.writeInt(1, v.stagePosition);
  return writer.finish(2);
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

export interface ListMatchesParams {
  workspaceId: string;
}

export interface CreateMatchParams {
  command: HostedMatchCommandDto;
}

export interface UpdateMatchParams {
  command: HostedMatchCommandDto;
}

export interface DeleteMatchParams {
  command: HostedMatchDeleteArgsDto;
}

export interface SetMatchActiveParams {
  command: HostedMatchActivateDto;
}

function buildListMatches_Args(v: ListMatchesParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildCreateMatch_Args(v: CreateMatchParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedMatchCommandDto_Args(v.command));
  return writer.finish(1);
}

function buildUpdateMatch_Args(v: UpdateMatchParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedMatchCommandDto_Args(v.command));
  return writer.finish(1);
}

function buildDeleteMatch_Args(v: DeleteMatchParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedMatchDeleteArgsDto_Args(v.command));
  return writer.finish(1);
}

function buildSetMatchActive_Args(v: SetMatchActiveParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedMatchActivateDto_Args(v.command));
  return writer.finish(1);
}

export interface HostedmatchRpc {
  listMatches(workspaceId: string): Promise<HostedMatchListDto>;
  createMatch(command: HostedMatchCommandDto): Promise<HostedMutationResultDto>;
  updateMatch(command: HostedMatchCommandDto): Promise<HostedMutationResultDto>;
  deleteMatch(command: HostedMatchDeleteArgsDto): Promise<HostedMutationResultDto>;
  setMatchActive(command: HostedMatchActivateDto): Promise<HostedMutationResultDto>;
}

export function createHostedmatchRpc(client: RpcClient): HostedmatchRpc {
  return {
    listMatches(workspaceId) {
      return client.rpc('hostedmatch.list_matches', { workspaceId }, buildListMatches_Args, (data) => decodeHostedMatchListDto(new FlatBufferReader(data)));
    },
    createMatch(command) {
      return client.rpc('hostedmatch.create_match', { command }, buildCreateMatch_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    updateMatch(command) {
      return client.rpc('hostedmatch.update_match', { command }, buildUpdateMatch_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    deleteMatch(command) {
      return client.rpc('hostedmatch.delete_match', { command }, buildDeleteMatch_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    setMatchActive(command) {
      return client.rpc('hostedmatch.set_match_active', { command }, buildSetMatchActive_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
