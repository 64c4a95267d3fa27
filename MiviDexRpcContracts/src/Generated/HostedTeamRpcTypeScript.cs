// Auto-generated IHostedTeamRpc TypeScript companion — DO NOT EDIT

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class HostedTeamRpcTypeScript
    {
        public const string Source = @"
// Auto-generated RPC client for hostedteam
// DO NOT EDIT — regenerate from C# interface IHostedTeamRpc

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

export interface HostedTeamCommandDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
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
}

export interface HostedTeamDeleteArgsDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  teamId: bigint;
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

export interface HostedTeamListDto {
  teams: HostedTeamDto[];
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

function decodeHostedTeamCommandDto(r: FlatBufferReader): HostedTeamCommandDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    teamId: r.readLong(3),
    name: r.readString(4) ?? '',
    tag: r.readString(5) ?? '',
    description: r.readString(6) ?? '',
    iconAssetId: r.readString(7) ?? '',
    isActive: r.readBool(8),
    primaryColor: r.readInt(9),
    secondaryColor: r.readInt(10),
    tertiaryColor: r.readInt(11),
    backgroundColor: r.readInt(12),
  };
}

function decodeHostedTeamDeleteArgsDto(r: FlatBufferReader): HostedTeamDeleteArgsDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    teamId: r.readLong(3),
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

function decodeHostedTeamListDto(r: FlatBufferReader): HostedTeamListDto {
  return {
    teams: r.readTableVector(0, decodeHostedTeamDto) ?? [],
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

function buildHostedTeamCommandDto_Args(v: HostedTeamCommandDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.teamId);
  writer.writeString(4, v.name);
  writer.writeString(5, v.tag);
  writer.writeString(6, v.description);
  writer.writeString(7, v.iconAssetId);
  writer.writeBool(8, v.isActive);
  writer.writeInt(9, v.primaryColor);
  writer.writeInt(10, v.secondaryColor);
  writer.writeInt(11, v.tertiaryColor);
  writer.writeInt(12, v.backgroundColor);
  return writer.finish(13);
}

function buildHostedTeamDeleteArgsDto_Args(v: HostedTeamDeleteArgsDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.teamId);
  return writer.finish(4);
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

function buildHostedTeamListDto_Args(v: HostedTeamListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.teams.map((e: any) => buildHostedTeamDto_Args(e)));
  return writer.finish(1);
}

export interface ListTeamsParams {
  workspaceId: string;
}

export interface CreateTeamParams {
  command: HostedTeamCommandDto;
}

export interface UpdateTeamParams {
  command: HostedTeamCommandDto;
}

export interface DeleteTeamParams {
  command: HostedTeamDeleteArgsDto;
}

function buildListTeams_Args(v: ListTeamsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildCreateTeam_Args(v: CreateTeamParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedTeamCommandDto_Args(v.command));
  return writer.finish(1);
}

function buildUpdateTeam_Args(v: UpdateTeamParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedTeamCommandDto_Args(v.command));
  return writer.finish(1);
}

function buildDeleteTeam_Args(v: DeleteTeamParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedTeamDeleteArgsDto_Args(v.command));
  return writer.finish(1);
}

export interface HostedteamRpc {
  listTeams(workspaceId: string): Promise<HostedTeamListDto>;
  createTeam(command: HostedTeamCommandDto): Promise<HostedMutationResultDto>;
  updateTeam(command: HostedTeamCommandDto): Promise<HostedMutationResultDto>;
  deleteTeam(command: HostedTeamDeleteArgsDto): Promise<HostedMutationResultDto>;
}

export function createHostedteamRpc(client: RpcClient): HostedteamRpc {
  return {
    listTeams(workspaceId) {
      return client.rpc('hostedteam.list_teams', { workspaceId }, buildListTeams_Args, (data) => decodeHostedTeamListDto(new FlatBufferReader(data)));
    },
    createTeam(command) {
      return client.rpc('hostedteam.create_team', { command }, buildCreateTeam_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    updateTeam(command) {
      return client.rpc('hostedteam.update_team', { command }, buildUpdateTeam_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    deleteTeam(command) {
      return client.rpc('hostedteam.delete_team', { command }, buildDeleteTeam_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
  };
}
";
    }
}
