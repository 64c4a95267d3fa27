namespace MiviDex.Rpc.Contracts.Generated;

public static class WorkspaceRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for workspace
// DO NOT EDIT — regenerate from C# interface IWorkspaceRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface WorkspaceAuthResultDto {
  success: boolean;
  userId: string;
  expiresAtUnix: bigint;
  hasHostedDataFeature: boolean;
}

export interface WorkspaceDto {
  workspaceId: string;
  name: string;
  slug: string;
  role: string;
  createdAt: string;
  revision: bigint;
}

export interface WorkspaceListDto {
  workspaces: WorkspaceDto[];
}

function decodeWorkspaceAuthResultDto(r: FlatBufferReader): WorkspaceAuthResultDto {
  return {
    success: r.readBool(0),
    userId: r.readString(1) ?? '',
    expiresAtUnix: r.readLong(2),
    hasHostedDataFeature: r.readBool(3),
  };
}

function decodeWorkspaceDto(r: FlatBufferReader): WorkspaceDto {
  return {
    workspaceId: r.readString(0) ?? '',
    name: r.readString(1) ?? '',
    slug: r.readString(2) ?? '',
    role: r.readString(3) ?? '',
    createdAt: r.readString(4) ?? '',
    revision: r.readLong(5),
  };
}

function decodeWorkspaceListDto(r: FlatBufferReader): WorkspaceListDto {
  return {
    workspaces: r.readTableVector(0, decodeWorkspaceDto) ?? [],
  };
}

function buildWorkspaceAuthResultDto_Args(v: WorkspaceAuthResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.userId);
  writer.writeLong(2, v.expiresAtUnix);
  writer.writeBool(3, v.hasHostedDataFeature);
  return writer.finish(4);
}

function buildWorkspaceDto_Args(v: WorkspaceDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.name);
  writer.writeString(2, v.slug);
  writer.writeString(3, v.role);
  writer.writeString(4, v.createdAt);
  writer.writeLong(5, v.revision);
  return writer.finish(6);
}

function buildWorkspaceListDto_Args(v: WorkspaceListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.workspaces.map((e: any) => buildWorkspaceDto_Args(e)));
  return writer.finish(1);
}

export interface AuthenticateParams {
  token: string;
}

export interface GetParams {
  workspaceId: string;
}

export interface CreateWorkspaceParams {
  name: string;
}

export interface DeleteWorkspaceParams {
  workspaceId: string;
}

function buildAuthenticate_Args(v: AuthenticateParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.token);
  return writer.finish(1);
}

function buildGet_Args(v: GetParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildCreateWorkspace_Args(v: CreateWorkspaceParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  return writer.finish(1);
}

function buildDeleteWorkspace_Args(v: DeleteWorkspaceParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

export interface WorkspaceRpc {
  authenticate(token: string): Promise<WorkspaceAuthResultDto>;
  list(): Promise<WorkspaceListDto>;
  get(workspaceId: string): Promise<WorkspaceDto>;
  createWorkspace(name: string): Promise<WorkspaceDto>;
  deleteWorkspace(workspaceId: string): Promise<WorkspaceDto>;
}

export function createWorkspaceRpc(client: RpcClient): WorkspaceRpc {
  return {
    authenticate(token) {
      return client.rpc('workspace.authenticate', { token }, buildAuthenticate_Args, (data) => decodeWorkspaceAuthResultDto(new FlatBufferReader(data)));
    },
    list() {
      return client.rpc('workspace.list', {  }, undefined, (data) => decodeWorkspaceListDto(new FlatBufferReader(data)));
    },
    get(workspaceId) {
      return client.rpc('workspace.get', { workspaceId }, buildGet_Args, (data) => decodeWorkspaceDto(new FlatBufferReader(data)));
    },
    createWorkspace(name) {
      return client.rpc('workspace.create', { name }, buildCreateWorkspace_Args, (data) => decodeWorkspaceDto(new FlatBufferReader(data)));
    },
    deleteWorkspace(workspaceId) {
      return client.rpc('workspace.delete', { workspaceId }, buildDeleteWorkspace_Args, (data) => decodeWorkspaceDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
