namespace MiviDex.Web.Rpc.Generated;

public static class HostedWorkspaceRpcTypeScript
{
    public const string Source = @"
// Auto-generated RPC client for hosted_workspace
// DO NOT EDIT — regenerate from C# interface IHostedWorkspaceRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface HostedImportExportResultDto {
  success: boolean;
  error: string;
  path: string;
  entities: number;
  warnings: (string | null)[];
}

export interface HostedWorkspaceCreateResultDto {
  success: boolean;
  error: string;
  workspaceId: string;
  name: string;
}

export interface HostedWorkspaceDeleteResultDto {
  success: boolean;
  error: string;
  workspaceId: string;
}

export interface HostedWorkspaceListResultDto {
  available: boolean;
  entitled: boolean;
  error: string;
  workspaces: HostedWorkspaceSummaryDto[];
  focusedWorkspaceId: string;
}

export interface HostedWorkspaceMatchDto {
  matchId: bigint;
  name: string;
  completed: boolean;
  isFocused: boolean;
  capturedElsewhere: boolean;
  captureHolderUserId: string;
}

export interface HostedWorkspaceMatchListDto {
  available: boolean;
  matches: HostedWorkspaceMatchDto[];
  focusedMatchId: bigint;
}

export interface HostedWorkspaceStatusDto {
  hostedModeActive: boolean;
  connected: boolean;
  authenticated: boolean;
  entitled: boolean;
  userId: string;
  focusedWorkspaceId: string;
  focusedWorkspaceName: string;
  focusedWorkspaceRole: string;
  readOnly: boolean;
  reconnecting: boolean;
  captureActiveSomewhere: boolean;
  thisMachineHoldsCapture: boolean;
  captureHolderUserId: string;
  captureLeaseExpiresUnix: bigint;
  focusedMatchId: bigint;
  focusedMatchName: string;
  captureHold: boolean;
  workspaceEmpty: boolean;
  importResumable: boolean;
  error: string;
  serverUnreachable: boolean;
  serverError: string;
}

export interface HostedWorkspaceSummaryDto {
  workspaceId: string;
  name: string;
  slug: string;
  role: string;
  isFocused: boolean;
}

function decodeHostedImportExportResultDto(r: FlatBufferReader): HostedImportExportResultDto {
  return {
    success: r.readBool(0),
    error: r.readString(1) ?? '',
    path: r.readString(2) ?? '',
    entities: r.readInt(3),
    warnings: r.readStringVector(4) ?? [],
  };
}

function decodeHostedWorkspaceCreateResultDto(r: FlatBufferReader): HostedWorkspaceCreateResultDto {
  return {
    success: r.readBool(0),
    error: r.readString(1) ?? '',
    workspaceId: r.readString(2) ?? '',
    name: r.readString(3) ?? '',
  };
}

function decodeHostedWorkspaceDeleteResultDto(r: FlatBufferReader): HostedWorkspaceDeleteResultDto {
  return {
    success: r.readBool(0),
    error: r.readString(1) ?? '',
    workspaceId: r.readString(2) ?? '',
  };
}

function decodeHostedWorkspaceListResultDto(r: FlatBufferReader): HostedWorkspaceListResultDto {
  return {
    available: r.readBool(0),
    entitled: r.readBool(1),
    error: r.readString(2) ?? '',
    workspaces: r.readTableVector(3, decodeHostedWorkspaceSummaryDto) ?? [],
    focusedWorkspaceId: r.readString(4) ?? '',
  };
}

function decodeHostedWorkspaceMatchDto(r: FlatBufferReader): HostedWorkspaceMatchDto {
  return {
    matchId: r.readLong(0),
    name: r.readString(1) ?? '',
    completed: r.readBool(2),
    isFocused: r.readBool(3),
    capturedElsewhere: r.readBool(4),
    captureHolderUserId: r.readString(5) ?? '',
  };
}

function decodeHostedWorkspaceMatchListDto(r: FlatBufferReader): HostedWorkspaceMatchListDto {
  return {
    available: r.readBool(0),
    matches: r.readTableVector(1, decodeHostedWorkspaceMatchDto) ?? [],
    focusedMatchId: r.readLong(2),
  };
}

function decodeHostedWorkspaceStatusDto(r: FlatBufferReader): HostedWorkspaceStatusDto {
  return {
    hostedModeActive: r.readBool(0),
    connected: r.readBool(1),
    authenticated: r.readBool(2),
    entitled: r.readBool(3),
    userId: r.readString(4) ?? '',
    focusedWorkspaceId: r.readString(5) ?? '',
    focusedWorkspaceName: r.readString(6) ?? '',
    focusedWorkspaceRole: r.readString(7) ?? '',
    readOnly: r.readBool(8),
    reconnecting: r.readBool(9),
    captureActiveSomewhere: r.readBool(10),
    thisMachineHoldsCapture: r.readBool(11),
    captureHolderUserId: r.readString(12) ?? '',
    captureLeaseExpiresUnix: r.readLong(13),
    focusedMatchId: r.readLong(14),
    focusedMatchName: r.readString(15) ?? '',
    captureHold: r.readBool(16),
    workspaceEmpty: r.readBool(17),
    importResumable: r.readBool(18),
    error: r.readString(19) ?? '',
    serverUnreachable: r.readBool(20),
    serverError: r.readString(21) ?? '',
  };
}

function decodeHostedWorkspaceSummaryDto(r: FlatBufferReader): HostedWorkspaceSummaryDto {
  return {
    workspaceId: r.readString(0) ?? '',
    name: r.readString(1) ?? '',
    slug: r.readString(2) ?? '',
    role: r.readString(3) ?? '',
    isFocused: r.readBool(4),
  };
}

function buildHostedImportExportResultDto_Args(v: HostedImportExportResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.error);
  writer.writeString(2, v.path);
  writer.writeInt(3, v.entities);
  writer.writeStringVector(4, v.warnings);
  return writer.finish(5);
}

function buildHostedWorkspaceCreateResultDto_Args(v: HostedWorkspaceCreateResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.error);
  writer.writeString(2, v.workspaceId);
  writer.writeString(3, v.name);
  return writer.finish(4);
}

function buildHostedWorkspaceDeleteResultDto_Args(v: HostedWorkspaceDeleteResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.error);
  writer.writeString(2, v.workspaceId);
  return writer.finish(3);
}

function buildHostedWorkspaceListResultDto_Args(v: HostedWorkspaceListResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.available);
  writer.writeBool(1, v.entitled);
  writer.writeString(2, v.error);
  writer.writeTableVector(3, v.workspaces.map((e: any) => buildHostedWorkspaceSummaryDto_Args(e)));
  writer.writeString(4, v.focusedWorkspaceId);
  return writer.finish(5);
}

function buildHostedWorkspaceMatchDto_Args(v: HostedWorkspaceMatchDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeLong(0, v.matchId);
  writer.writeString(1, v.name);
  writer.writeBool(2, v.completed);
  writer.writeBool(3, v.isFocused);
  writer.writeBool(4, v.capturedElsewhere);
  writer.writeString(5, v.captureHolderUserId);
  return writer.finish(6);
}

function buildHostedWorkspaceMatchListDto_Args(v: HostedWorkspaceMatchListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.available);
  writer.writeTableVector(1, v.matches.map((e: any) => buildHostedWorkspaceMatchDto_Args(e)));
  writer.writeLong(2, v.focusedMatchId);
  return writer.finish(3);
}

function buildHostedWorkspaceStatusDto_Args(v: HostedWorkspaceStatusDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.hostedModeActive);
  writer.writeBool(1, v.connected);
  writer.writeBool(2, v.authenticated);
  writer.writeBool(3, v.entitled);
  writer.writeString(4, v.userId);
  writer.writeString(5, v.focusedWorkspaceId);
  writer.writeString(6, v.focusedWorkspaceName);
  writer.writeString(7, v.focusedWorkspaceRole);
  writer.writeBool(8, v.readOnly);
  writer.writeBool(9, v.reconnecting);
  writer.writeBool(10, v.captureActiveSomewhere);
  writer.writeBool(11, v.thisMachineHoldsCapture);
  writer.writeString(12, v.captureHolderUserId);
  writer.writeLong(13, v.captureLeaseExpiresUnix);
  writer.writeLong(14, v.focusedMatchId);
  writer.writeString(15, v.focusedMatchName);
  writer.writeBool(16, v.captureHold);
  writer.writeBool(17, v.workspaceEmpty);
  writer.writeBool(18, v.importResumable);
  writer.writeString(19, v.error);
  writer.writeBool(20, v.serverUnreachable);
  writer.writeString(21, v.serverError);
  return writer.finish(22);
}

function buildHostedWorkspaceSummaryDto_Args(v: HostedWorkspaceSummaryDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.name);
  writer.writeString(2, v.slug);
  writer.writeString(3, v.role);
  writer.writeBool(4, v.isFocused);
  return writer.finish(5);
}

export interface ActivateHostedWorkspaceParams {
  workspaceId: string;
}

export interface SetHostedFocusedMatchParams {
  matchId: bigint;
}

export interface CreateHostedWorkspaceParams {
  name: string;
}

export interface DeleteHostedWorkspaceParams {
  workspaceId: string;
}

function buildActivateHostedWorkspace_Args(v: ActivateHostedWorkspaceParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

function buildSetHostedFocusedMatch_Args(v: SetHostedFocusedMatchParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeLong(0, v.matchId);
  return writer.finish(1);
}

function buildCreateHostedWorkspace_Args(v: CreateHostedWorkspaceParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.name);
  return writer.finish(1);
}

function buildDeleteHostedWorkspace_Args(v: DeleteHostedWorkspaceParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

export interface Hosted_workspaceRpc {
  listHostedWorkspaces(): Promise<HostedWorkspaceListResultDto>;
  getHostedWorkspaceStatus(): Promise<HostedWorkspaceStatusDto>;
  activateHostedWorkspace(workspaceId: string): Promise<HostedWorkspaceStatusDto>;
  deactivateHostedWorkspace(): Promise<HostedWorkspaceStatusDto>;
  listHostedWorkspaceMatches(): Promise<HostedWorkspaceMatchListDto>;
  setHostedFocusedMatch(matchId: bigint): Promise<HostedWorkspaceStatusDto>;
  confirmHostedCaptureAnyway(): Promise<HostedWorkspaceStatusDto>;
  createHostedWorkspace(name: string): Promise<HostedWorkspaceCreateResultDto>;
  deleteHostedWorkspace(workspaceId: string): Promise<HostedWorkspaceDeleteResultDto>;
  importLocalDatabaseToHosted(): Promise<HostedImportExportResultDto>;
  importCurrentLocalDatabaseToHosted(): Promise<HostedImportExportResultDto>;
  exportHostedWorkspaceToLocal(): Promise<HostedImportExportResultDto>;
}

export function createHosted_workspaceRpc(client: RpcClient): Hosted_workspaceRpc {
  return {
    listHostedWorkspaces() {
      return client.rpc('hosted_workspace.list', {  }, undefined, (data) => decodeHostedWorkspaceListResultDto(new FlatBufferReader(data)));
    },
    getHostedWorkspaceStatus() {
      return client.rpc('hosted_workspace.status', {  }, undefined, (data) => decodeHostedWorkspaceStatusDto(new FlatBufferReader(data)));
    },
    activateHostedWorkspace(workspaceId) {
      return client.rpc('hosted_workspace.activate', { workspaceId }, buildActivateHostedWorkspace_Args, (data) => decodeHostedWorkspaceStatusDto(new FlatBufferReader(data)));
    },
    deactivateHostedWorkspace() {
      return client.rpc('hosted_workspace.deactivate', {  }, undefined, (data) => decodeHostedWorkspaceStatusDto(new FlatBufferReader(data)));
    },
    listHostedWorkspaceMatches() {
      return client.rpc('hosted_workspace.list_matches', {  }, undefined, (data) => decodeHostedWorkspaceMatchListDto(new FlatBufferReader(data)));
    },
    setHostedFocusedMatch(matchId) {
      return client.rpc('hosted_workspace.set_focused_match', { matchId }, buildSetHostedFocusedMatch_Args, (data) => decodeHostedWorkspaceStatusDto(new FlatBufferReader(data)));
    },
    confirmHostedCaptureAnyway() {
      return client.rpc('hosted_workspace.confirm_capture_anyway', {  }, undefined, (data) => decodeHostedWorkspaceStatusDto(new FlatBufferReader(data)));
    },
    createHostedWorkspace(name) {
      return client.rpc('hosted_workspace.create', { name }, buildCreateHostedWorkspace_Args, (data) => decodeHostedWorkspaceCreateResultDto(new FlatBufferReader(data)));
    },
    deleteHostedWorkspace(workspaceId) {
      return client.rpc('hosted_workspace.delete_workspace', { workspaceId }, buildDeleteHostedWorkspace_Args, (data) => decodeHostedWorkspaceDeleteResultDto(new FlatBufferReader(data)));
    },
    importLocalDatabaseToHosted() {
      return client.rpc('hosted_workspace.import', {  }, undefined, (data) => decodeHostedImportExportResultDto(new FlatBufferReader(data)));
    },
    importCurrentLocalDatabaseToHosted() {
      return client.rpc('hosted_workspace.import_local_db', {  }, undefined, (data) => decodeHostedImportExportResultDto(new FlatBufferReader(data)));
    },
    exportHostedWorkspaceToLocal() {
      return client.rpc('hosted_workspace.export', {  }, undefined, (data) => decodeHostedImportExportResultDto(new FlatBufferReader(data)));
    },
  };
}
";
}
