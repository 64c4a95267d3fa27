namespace MiviDex.Rpc.Contracts.Generated;

public static class HostedLeaseRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for hostedlease
// DO NOT EDIT — regenerate from C# interface IHostedLeaseRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@bluebottle/rpc';
import type { RpcSubscription } from '@bluebottle/rpc';

export interface HostedLeaseAcquireDto {
  workspaceId: string;
  holderId: string;
  scope: string;
}

export interface HostedLeaseDto {
  acquired: boolean;
  epoch: bigint;
  holderId: string;
  holderUserId: string;
  expiresAtTicks: bigint;
  scope: string;
}

export interface HostedLeaseHeartbeatDto {
  workspaceId: string;
  holderId: string;
  epoch: bigint;
  scope: string;
}

export interface HostedLeaseReleaseDto {
  workspaceId: string;
  holderId: string;
  epoch: bigint;
  scope: string;
}

function decodeHostedLeaseAcquireDto(r: FlatBufferReader): HostedLeaseAcquireDto {
  return {
    workspaceId: r.readString(0) ?? '',
    holderId: r.readString(1) ?? '',
    scope: r.readString(2) ?? '',
  };
}

function decodeHostedLeaseDto(r: FlatBufferReader): HostedLeaseDto {
  return {
    acquired: r.readBool(0),
    epoch: r.readLong(1),
    holderId: r.readString(2) ?? '',
    holderUserId: r.readString(3) ?? '',
    expiresAtTicks: r.readLong(4),
    scope: r.readString(5) ?? '',
  };
}

function decodeHostedLeaseHeartbeatDto(r: FlatBufferReader): HostedLeaseHeartbeatDto {
  return {
    workspaceId: r.readString(0) ?? '',
    holderId: r.readString(1) ?? '',
    epoch: r.readLong(2),
    scope: r.readString(3) ?? '',
  };
}

function decodeHostedLeaseReleaseDto(r: FlatBufferReader): HostedLeaseReleaseDto {
  return {
    workspaceId: r.readString(0) ?? '',
    holderId: r.readString(1) ?? '',
    epoch: r.readLong(2),
    scope: r.readString(3) ?? '',
  };
}

function buildHostedLeaseAcquireDto_Args(v: HostedLeaseAcquireDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.holderId);
  writer.writeString(2, v.scope);
  return writer.finish(3);
}

function buildHostedLeaseDto_Args(v: HostedLeaseDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.acquired);
  writer.writeLong(1, v.epoch);
  writer.writeString(2, v.holderId);
  writer.writeString(3, v.holderUserId);
  writer.writeLong(4, v.expiresAtTicks);
  writer.writeString(5, v.scope);
  return writer.finish(6);
}

function buildHostedLeaseHeartbeatDto_Args(v: HostedLeaseHeartbeatDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.holderId);
  writer.writeLong(2, v.epoch);
  writer.writeString(3, v.scope);
  return writer.finish(4);
}

function buildHostedLeaseReleaseDto_Args(v: HostedLeaseReleaseDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.holderId);
  writer.writeLong(2, v.epoch);
  writer.writeString(3, v.scope);
  return writer.finish(4);
}

export interface AcquireLeaseParams {
  command: HostedLeaseAcquireDto;
}

export interface HeartbeatParams {
  command: HostedLeaseHeartbeatDto;
}

export interface ReleaseLeaseParams {
  command: HostedLeaseReleaseDto;
}

function buildAcquireLease_Args(v: AcquireLeaseParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedLeaseAcquireDto_Args(v.command));
  return writer.finish(1);
}

function buildHeartbeat_Args(v: HeartbeatParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedLeaseHeartbeatDto_Args(v.command));
  return writer.finish(1);
}

function buildReleaseLease_Args(v: ReleaseLeaseParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedLeaseReleaseDto_Args(v.command));
  return writer.finish(1);
}

export interface HostedleaseRpc {
  acquireLease(command: HostedLeaseAcquireDto): Promise<HostedLeaseDto>;
  heartbeat(command: HostedLeaseHeartbeatDto): Promise<HostedLeaseDto>;
  releaseLease(command: HostedLeaseReleaseDto): Promise<HostedLeaseDto>;
}

export function createHostedleaseRpc(client: RpcClient): HostedleaseRpc {
  return {
    acquireLease(command) {
      return client.rpc('hostedlease.acquire_lease', { command }, buildAcquireLease_Args, (data) => decodeHostedLeaseDto(new FlatBufferReader(data)));
    },
    heartbeat(command) {
      return client.rpc('hostedlease.heartbeat', { command }, buildHeartbeat_Args, (data) => decodeHostedLeaseDto(new FlatBufferReader(data)));
    },
    releaseLease(command) {
      return client.rpc('hostedlease.release_lease', { command }, buildReleaseLease_Args, (data) => decodeHostedLeaseDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
