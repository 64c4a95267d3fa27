namespace MiviDex.Rpc.Contracts.Generated;

public static class HostedDraftRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for hosteddraft
// DO NOT EDIT — regenerate from C# interface IHostedDraftRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@bluebottle/rpc';
import type { RpcSubscription } from '@bluebottle/rpc';

export enum HostedPickBanAction {
  Pick = 0,
  Ban = 1,
  LockIn = 2,
}

export interface HostedClearDraftDto {
  workspaceId: string;
  idempotencyKey: string;
  gameId: bigint;
  leaseEpoch: bigint;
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

export interface HostedDraftEventListDto {
  events: HostedDraftEventDto[];
}

export interface HostedMutationResultDto {
  success: boolean;
  workspaceSeq: bigint;
  entityId: bigint;
  entityRevision: bigint;
  conflictCode: string;
  message: string;
}

export interface HostedRecordDraftEventDto {
  workspaceId: string;
  idempotencyKey: string;
  gameId: bigint;
  actorPuuid: string;
  targetActorId: string;
  eventType: HostedPickBanAction;
  heroIdentifier: string;
  heroId: number;
  eventTimeTicks: bigint;
  teamId: bigint;
  leaseEpoch: bigint;
}

function decodeHostedClearDraftDto(r: FlatBufferReader): HostedClearDraftDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    gameId: r.readLong(2),
    leaseEpoch: r.readLong(3),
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

function decodeHostedDraftEventListDto(r: FlatBufferReader): HostedDraftEventListDto {
  return {
    events: r.readTableVector(0, decodeHostedDraftEventDto) ?? [],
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

function decodeHostedRecordDraftEventDto(r: FlatBufferReader): HostedRecordDraftEventDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    gameId: r.readLong(2),
    actorPuuid: r.readString(3) ?? '',
    targetActorId: r.readString(4) ?? '',
    eventType: r.readInt(5) as HostedPickBanAction,
    heroIdentifier: r.readString(6) ?? '',
    heroId: r.readInt(7),
    eventTimeTicks: r.readLong(8),
    teamId: r.readLong(9),
    leaseEpoch: r.readLong(10),
  };
}

function buildHostedClearDraftDto_Args(v: HostedClearDraftDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.gameId);
  writer.writeLong(3, v.leaseEpoch);
  return writer.finish(4);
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

function buildHostedDraftEventListDto_Args(v: HostedDraftEventListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.events.map((e: any) => buildHostedDraftEventDto_Args(e)));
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

function buildHostedRecordDraftEventDto_Args(v: HostedRecordDraftEventDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.gameId);
  writer.writeString(3, v.actorPuuid);
  writer.writeString(4, v.targetActorId);
  writer.writeInt(5, v.eventType);
  writer.writeString(6, v.heroIdentifier);
  writer.writeInt(7, v.heroId);
  writer.writeLong(8, v.eventTimeTicks);
  writer.writeLong(9, v.teamId);
  writer.writeLong(10, v.leaseEpoch);
  return writer.finish(11);
}

export interface ListDraftEventsParams {
  workspaceId: string;
}

export interface RecordDraftEventParams {
  command: HostedRecordDraftEventDto;
}

export interface ClearDraftParams {
  command: HostedClearDraftDto;
}

function buildListDraftEvents_Args(v: ListDraftEventsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildRecordDraftEvent_Args(v: RecordDraftEventParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedRecordDraftEventDto_Args(v.command));
  return writer.finish(1);
}

function buildClearDraft_Args(v: ClearDraftParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedClearDraftDto_Args(v.command));
  return writer.finish(1);
}

export interface HosteddraftRpc {
  listDraftEvents(workspaceId: string): Promise<HostedDraftEventListDto>;
  recordDraftEvent(command: HostedRecordDraftEventDto): Promise<HostedMutationResultDto>;
  clearDraft(command: HostedClearDraftDto): Promise<HostedMutationResultDto>;
}

export function createHosteddraftRpc(client: RpcClient): HosteddraftRpc {
  return {
    listDraftEvents(workspaceId) {
      return client.rpc('hosteddraft.list_draft_events', { workspaceId }, buildListDraftEvents_Args, (data) => decodeHostedDraftEventListDto(new FlatBufferReader(data)));
    },
    recordDraftEvent(command) {
      return client.rpc('hosteddraft.record_draft_event', { command }, buildRecordDraftEvent_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    clearDraft(command) {
      return client.rpc('hosteddraft.clear_draft', { command }, buildClearDraft_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
