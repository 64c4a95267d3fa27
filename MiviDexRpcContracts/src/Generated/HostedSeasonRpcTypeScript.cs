// Auto-generated IHostedSeasonRpc TypeScript companion — DO NOT EDIT

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class HostedSeasonRpcTypeScript
    {
        public const string Source = @"
// Auto-generated RPC client for hostedseason
// DO NOT EDIT — regenerate from C# interface IHostedSeasonRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@bluebottle/rpc';
import type { RpcSubscription } from '@bluebottle/rpc';

export interface HostedMutationResultDto {
  success: boolean;
  workspaceSeq: bigint;
  entityId: bigint;
  entityRevision: bigint;
  conflictCode: string;
  message: string;
}

export interface HostedSeasonActivateDto {
  workspaceId: string;
  idempotencyKey: string;
  seasonId: bigint;
}

export interface HostedSeasonCommandDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  seasonId: bigint;
  name: string;
  startDateTicks: bigint;
  endDateTicks: bigint;
  iconAssetId: string;
  teamIds: bigint[];
}

export interface HostedSeasonDeleteArgsDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  seasonId: bigint;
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

export interface HostedSeasonListDto {
  seasons: HostedSeasonDto[];
}

export interface HostedTeamSeasonScoreCommandDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  seasonId: bigint;
  teamId: bigint;
  wins: bigint;
  losses: bigint;
}

export interface HostedTeamSeasonScoreDto {
  workspaceId: string;
  seasonId: bigint;
  teamId: bigint;
  wins: bigint;
  losses: bigint;
  revision: bigint;
}

export interface HostedTeamSeasonScoreListDto {
  scores: HostedTeamSeasonScoreDto[];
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

function decodeHostedSeasonActivateDto(r: FlatBufferReader): HostedSeasonActivateDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    seasonId: r.readLong(2),
  };
}

function decodeHostedSeasonCommandDto(r: FlatBufferReader): HostedSeasonCommandDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    seasonId: r.readLong(3),
    name: r.readString(4) ?? '',
    startDateTicks: r.readLong(5),
    endDateTicks: r.readLong(6),
    iconAssetId: r.readString(7) ?? '',
    teamIds: r.readLongVector(8) ?? [],
  };
}

function decodeHostedSeasonDeleteArgsDto(r: FlatBufferReader): HostedSeasonDeleteArgsDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    seasonId: r.readLong(3),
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

function decodeHostedSeasonListDto(r: FlatBufferReader): HostedSeasonListDto {
  return {
    seasons: r.readTableVector(0, decodeHostedSeasonDto) ?? [],
  };
}

function decodeHostedTeamSeasonScoreCommandDto(r: FlatBufferReader): HostedTeamSeasonScoreCommandDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    seasonId: r.readLong(3),
    teamId: r.readLong(4),
    wins: r.readLong(5),
    losses: r.readLong(6),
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

function decodeHostedTeamSeasonScoreListDto(r: FlatBufferReader): HostedTeamSeasonScoreListDto {
  return {
    scores: r.readTableVector(0, decodeHostedTeamSeasonScoreDto) ?? [],
  };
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

function buildHostedSeasonActivateDto_Args(v: HostedSeasonActivateDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.seasonId);
  return writer.finish(3);
}

function buildHostedSeasonCommandDto_Args(v: HostedSeasonCommandDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.seasonId);
  writer.writeString(4, v.name);
  writer.writeLong(5, v.startDateTicks);
  writer.writeLong(6, v.endDateTicks);
  writer.writeString(7, v.iconAssetId);
  writer.writeLongVector(8, v.teamIds);
  return writer.finish(9);
}

function buildHostedSeasonDeleteArgsDto_Args(v: HostedSeasonDeleteArgsDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.seasonId);
  return writer.finish(4);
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

function buildHostedSeasonListDto_Args(v: HostedSeasonListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.seasons.map((e: any) => buildHostedSeasonDto_Args(e)));
  return writer.finish(1);
}

function buildHostedTeamSeasonScoreCommandDto_Args(v: HostedTeamSeasonScoreCommandDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.seasonId);
  writer.writeLong(4, v.teamId);
  writer.writeLong(5, v.wins);
  writer.writeLong(6, v.losses);
  return writer.finish(7);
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

function buildHostedTeamSeasonScoreListDto_Args(v: HostedTeamSeasonScoreListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.scores.map((e: any) => buildHostedTeamSeasonScoreDto_Args(e)));
  return writer.finish(1);
}

export interface ListSeasonsParams {
  workspaceId: string;
}

export interface CreateSeasonParams {
  command: HostedSeasonCommandDto;
}

export interface UpdateSeasonParams {
  command: HostedSeasonCommandDto;
}

export interface DeleteSeasonParams {
  command: HostedSeasonDeleteArgsDto;
}

export interface SetSeasonActiveParams {
  command: HostedSeasonActivateDto;
}

export interface ListTeamSeasonScoresParams {
  workspaceId: string;
}

export interface SetTeamSeasonScoreParams {
  command: HostedTeamSeasonScoreCommandDto;
}

function buildListSeasons_Args(v: ListSeasonsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildCreateSeason_Args(v: CreateSeasonParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedSeasonCommandDto_Args(v.command));
  return writer.finish(1);
}

function buildUpdateSeason_Args(v: UpdateSeasonParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedSeasonCommandDto_Args(v.command));
  return writer.finish(1);
}

function buildDeleteSeason_Args(v: DeleteSeasonParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedSeasonDeleteArgsDto_Args(v.command));
  return writer.finish(1);
}

function buildSetSeasonActive_Args(v: SetSeasonActiveParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedSeasonActivateDto_Args(v.command));
  return writer.finish(1);
}

function buildListTeamSeasonScores_Args(v: ListTeamSeasonScoresParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildSetTeamSeasonScore_Args(v: SetTeamSeasonScoreParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedTeamSeasonScoreCommandDto_Args(v.command));
  return writer.finish(1);
}

export interface HostedseasonRpc {
  listSeasons(workspaceId: string): Promise<HostedSeasonListDto>;
  createSeason(command: HostedSeasonCommandDto): Promise<HostedMutationResultDto>;
  updateSeason(command: HostedSeasonCommandDto): Promise<HostedMutationResultDto>;
  deleteSeason(command: HostedSeasonDeleteArgsDto): Promise<HostedMutationResultDto>;
  setSeasonActive(command: HostedSeasonActivateDto): Promise<HostedMutationResultDto>;
  listTeamSeasonScores(workspaceId: string): Promise<HostedTeamSeasonScoreListDto>;
  setTeamSeasonScore(command: HostedTeamSeasonScoreCommandDto): Promise<HostedMutationResultDto>;
}

export function createHostedseasonRpc(client: RpcClient): HostedseasonRpc {
  return {
    listSeasons(workspaceId) {
      return client.rpc('hostedseason.list_seasons', { workspaceId }, buildListSeasons_Args, (data) => decodeHostedSeasonListDto(new FlatBufferReader(data)));
    },
    createSeason(command) {
      return client.rpc('hostedseason.create_season', { command }, buildCreateSeason_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    updateSeason(command) {
      return client.rpc('hostedseason.update_season', { command }, buildUpdateSeason_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    deleteSeason(command) {
      return client.rpc('hostedseason.delete_season', { command }, buildDeleteSeason_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    setSeasonActive(command) {
      return client.rpc('hostedseason.set_season_active', { command }, buildSetSeasonActive_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    listTeamSeasonScores(workspaceId) {
      return client.rpc('hostedseason.list_team_season_scores', { workspaceId }, buildListTeamSeasonScores_Args, (data) => decodeHostedTeamSeasonScoreListDto(new FlatBufferReader(data)));
    },
    setTeamSeasonScore(command) {
      return client.rpc('hostedseason.set_team_season_score', { command }, buildSetTeamSeasonScore_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
  };
}
";
    }
}
