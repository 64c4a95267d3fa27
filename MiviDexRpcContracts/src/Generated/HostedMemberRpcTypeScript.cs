namespace MiviDex.Rpc.Contracts.Generated;

public static class HostedMemberRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for hostedmember
// DO NOT EDIT — regenerate from C# interface IHostedMemberRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export enum HostedTeamMemberRole {
  Unknown = 0,
  Player = 1,
  Coach = 2,
  Manager = 3,
  Analyst = 4,
  Substitute = 5,
}

export interface HostedDedupeRosterDto {
  workspaceId: string;
  idempotencyKey: string;
  teamIds: bigint[];
  leaseEpoch: bigint;
}

export interface HostedMemberCommandDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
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
}

export interface HostedMemberDeleteArgsDto {
  workspaceId: string;
  idempotencyKey: string;
  expectedRevision: bigint;
  memberId: bigint;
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

export interface HostedMemberListDto {
  members: HostedMemberDto[];
}

export interface HostedMutationResultDto {
  success: boolean;
  workspaceSeq: bigint;
  entityId: bigint;
  entityRevision: bigint;
  conflictCode: string;
  message: string;
}

export interface HostedReconcilePlayerDto {
  workspaceId: string;
  idempotencyKey: string;
  leaseEpoch: bigint;
  gameId: bigint;
  teamIds: bigint[];
  sideIndex: number;
  puuid: string;
  alias: string;
  tag: string;
  allowInsert: boolean;
}

export interface HostedReconcileResultDto {
  success: boolean;
  outcome: string;
  memberId: bigint;
  conflictCode: string;
  message: string;
}

function decodeHostedDedupeRosterDto(r: FlatBufferReader): HostedDedupeRosterDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    teamIds: r.readLongVector(2) ?? [],
    leaseEpoch: r.readLong(3),
  };
}

function decodeHostedMemberCommandDto(r: FlatBufferReader): HostedMemberCommandDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    memberId: r.readLong(3),
    teamId: r.readLong(4),
    alias: r.readString(5) ?? '',
    puuid: r.readString(6) ?? '',
    isActive: r.readBool(7),
    tag: r.readString(8) ?? '',
    iconAssetId: r.readString(9) ?? '',
    role: r.readInt(10) as HostedTeamMemberRole,
    familyName: r.readString(11) ?? '',
    givenName: r.readString(12) ?? '',
    displayName: r.readString(13) ?? '',
    videoStreamUrl: r.readString(14) ?? '',
  };
}

function decodeHostedMemberDeleteArgsDto(r: FlatBufferReader): HostedMemberDeleteArgsDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    expectedRevision: r.readLong(2),
    memberId: r.readLong(3),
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

function decodeHostedMemberListDto(r: FlatBufferReader): HostedMemberListDto {
  return {
    members: r.readTableVector(0, decodeHostedMemberDto) ?? [],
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

function decodeHostedReconcilePlayerDto(r: FlatBufferReader): HostedReconcilePlayerDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    leaseEpoch: r.readLong(2),
    gameId: r.readLong(3),
    teamIds: r.readLongVector(4) ?? [],
    sideIndex: r.readInt(5),
    puuid: r.readString(6) ?? '',
    alias: r.readString(7) ?? '',
    tag: r.readString(8) ?? '',
    allowInsert: r.readBool(9),
  };
}

function decodeHostedReconcileResultDto(r: FlatBufferReader): HostedReconcileResultDto {
  return {
    success: r.readBool(0),
    outcome: r.readString(1) ?? '',
    memberId: r.readLong(2),
    conflictCode: r.readString(3) ?? '',
    message: r.readString(4) ?? '',
  };
}

function buildHostedDedupeRosterDto_Args(v: HostedDedupeRosterDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLongVector(2, v.teamIds);
  writer.writeLong(3, v.leaseEpoch);
  return writer.finish(4);
}

function buildHostedMemberCommandDto_Args(v: HostedMemberCommandDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.memberId);
  writer.writeLong(4, v.teamId);
  writer.writeString(5, v.alias);
  writer.writeString(6, v.puuid);
  writer.writeBool(7, v.isActive);
  writer.writeString(8, v.tag);
  writer.writeString(9, v.iconAssetId);
  writer.writeInt(10, v.role);
  writer.writeString(11, v.familyName);
  writer.writeString(12, v.givenName);
  writer.writeString(13, v.displayName);
  writer.writeString(14, v.videoStreamUrl);
  return writer.finish(15);
}

function buildHostedMemberDeleteArgsDto_Args(v: HostedMemberDeleteArgsDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.expectedRevision);
  writer.writeLong(3, v.memberId);
  return writer.finish(4);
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

function buildHostedMemberListDto_Args(v: HostedMemberListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.members.map((e: any) => buildHostedMemberDto_Args(e)));
  return writer.finish(1);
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

function buildHostedReconcilePlayerDto_Args(v: HostedReconcilePlayerDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.leaseEpoch);
  writer.writeLong(3, v.gameId);
  writer.writeLongVector(4, v.teamIds);
  writer.writeInt(5, v.sideIndex);
  writer.writeString(6, v.puuid);
  writer.writeString(7, v.alias);
  writer.writeString(8, v.tag);
  writer.writeBool(9, v.allowInsert);
  return writer.finish(10);
}

function buildHostedReconcileResultDto_Args(v: HostedReconcileResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.outcome);
  writer.writeLong(2, v.memberId);
  writer.writeString(3, v.conflictCode);
  writer.writeString(4, v.message);
  return writer.finish(5);
}

export interface ListMembersParams {
  workspaceId: string;
}

export interface CreateMemberParams {
  command: HostedMemberCommandDto;
}

export interface UpdateMemberParams {
  command: HostedMemberCommandDto;
}

export interface DeleteMemberParams {
  command: HostedMemberDeleteArgsDto;
}

export interface ReconcilePlayerParams {
  command: HostedReconcilePlayerDto;
}

export interface DedupeRosterParams {
  command: HostedDedupeRosterDto;
}

function buildListMembers_Args(v: ListMembersParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildCreateMember_Args(v: CreateMemberParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedMemberCommandDto_Args(v.command));
  return writer.finish(1);
}

function buildUpdateMember_Args(v: UpdateMemberParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedMemberCommandDto_Args(v.command));
  return writer.finish(1);
}

function buildDeleteMember_Args(v: DeleteMemberParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedMemberDeleteArgsDto_Args(v.command));
  return writer.finish(1);
}

function buildReconcilePlayer_Args(v: ReconcilePlayerParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedReconcilePlayerDto_Args(v.command));
  return writer.finish(1);
}

function buildDedupeRoster_Args(v: DedupeRosterParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedDedupeRosterDto_Args(v.command));
  return writer.finish(1);
}

export interface HostedmemberRpc {
  listMembers(workspaceId: string): Promise<HostedMemberListDto>;
  createMember(command: HostedMemberCommandDto): Promise<HostedMutationResultDto>;
  updateMember(command: HostedMemberCommandDto): Promise<HostedMutationResultDto>;
  deleteMember(command: HostedMemberDeleteArgsDto): Promise<HostedMutationResultDto>;
  reconcilePlayer(command: HostedReconcilePlayerDto): Promise<HostedReconcileResultDto>;
  dedupeRoster(command: HostedDedupeRosterDto): Promise<HostedMutationResultDto>;
}

export function createHostedmemberRpc(client: RpcClient): HostedmemberRpc {
  return {
    listMembers(workspaceId) {
      return client.rpc('hostedmember.list_members', { workspaceId }, buildListMembers_Args, (data) => decodeHostedMemberListDto(new FlatBufferReader(data)));
    },
    createMember(command) {
      return client.rpc('hostedmember.create_member', { command }, buildCreateMember_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    updateMember(command) {
      return client.rpc('hostedmember.update_member', { command }, buildUpdateMember_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    deleteMember(command) {
      return client.rpc('hostedmember.delete_member', { command }, buildDeleteMember_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    reconcilePlayer(command) {
      return client.rpc('hostedmember.reconcile_player', { command }, buildReconcilePlayer_Args, (data) => decodeHostedReconcileResultDto(new FlatBufferReader(data)));
    },
    dedupeRoster(command) {
      return client.rpc('hostedmember.dedupe_roster', { command }, buildDedupeRoster_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
