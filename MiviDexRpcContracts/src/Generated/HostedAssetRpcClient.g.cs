namespace MiviDex.Rpc.Contracts.Generated;

public static class HostedAssetRpcTypeScript
{
    public const string Source = @"
// Auto-generated RPC client for hostedasset
// DO NOT EDIT — regenerate from C# interface IHostedAssetRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@bluebottle/rpc';
import type { RpcSubscription } from '@bluebottle/rpc';

export interface HostedAssetConfirmDto {
  workspaceId: string;
  idempotencyKey: string;
  assetId: bigint;
}

export interface HostedAssetDownloadArgsDto {
  workspaceId: string;
  assetId: bigint;
}

export interface HostedAssetDownloadDto {
  assetId: bigint;
  downloadUrl: string;
  mimeType: string;
  contentHash: string;
  sizeBytes: bigint;
  ttlSeconds: number;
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

export interface HostedAssetListDto {
  assets: HostedAssetDto[];
}

export interface HostedAssetUploadDto {
  success: boolean;
  assetId: bigint;
  uploadUrl: string;
  alreadyExists: boolean;
  conflictCode: string;
  message: string;
}

export interface HostedAssetUploadRequestDto {
  workspaceId: string;
  idempotencyKey: string;
  contentHash: string;
  mimeType: string;
  sizeBytes: bigint;
}

export interface HostedMutationResultDto {
  success: boolean;
  workspaceSeq: bigint;
  entityId: bigint;
  entityRevision: bigint;
  conflictCode: string;
  message: string;
}

function decodeHostedAssetConfirmDto(r: FlatBufferReader): HostedAssetConfirmDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    assetId: r.readLong(2),
  };
}

function decodeHostedAssetDownloadArgsDto(r: FlatBufferReader): HostedAssetDownloadArgsDto {
  return {
    workspaceId: r.readString(0) ?? '',
    assetId: r.readLong(1),
  };
}

function decodeHostedAssetDownloadDto(r: FlatBufferReader): HostedAssetDownloadDto {
  return {
    assetId: r.readLong(0),
    downloadUrl: r.readString(1) ?? '',
    mimeType: r.readString(2) ?? '',
    contentHash: r.readString(3) ?? '',
    sizeBytes: r.readLong(4),
    ttlSeconds: r.readInt(5),
  };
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

function decodeHostedAssetListDto(r: FlatBufferReader): HostedAssetListDto {
  return {
    assets: r.readTableVector(0, decodeHostedAssetDto) ?? [],
  };
}

function decodeHostedAssetUploadDto(r: FlatBufferReader): HostedAssetUploadDto {
  return {
    success: r.readBool(0),
    assetId: r.readLong(1),
    uploadUrl: r.readString(2) ?? '',
    alreadyExists: r.readBool(3),
    conflictCode: r.readString(4) ?? '',
    message: r.readString(5) ?? '',
  };
}

function decodeHostedAssetUploadRequestDto(r: FlatBufferReader): HostedAssetUploadRequestDto {
  return {
    workspaceId: r.readString(0) ?? '',
    idempotencyKey: r.readString(1) ?? '',
    contentHash: r.readString(2) ?? '',
    mimeType: r.readString(3) ?? '',
    sizeBytes: r.readLong(4),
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

function buildHostedAssetConfirmDto_Args(v: HostedAssetConfirmDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeLong(2, v.assetId);
  return writer.finish(3);
}

function buildHostedAssetDownloadArgsDto_Args(v: HostedAssetDownloadArgsDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeLong(1, v.assetId);
  return writer.finish(2);
}

function buildHostedAssetDownloadDto_Args(v: HostedAssetDownloadDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeLong(0, v.assetId);
  writer.writeString(1, v.downloadUrl);
  writer.writeString(2, v.mimeType);
  writer.writeString(3, v.contentHash);
  writer.writeLong(4, v.sizeBytes);
  writer.writeInt(5, v.ttlSeconds);
  return writer.finish(6);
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

function buildHostedAssetListDto_Args(v: HostedAssetListDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.assets.map((e: any) => buildHostedAssetDto_Args(e)));
  return writer.finish(1);
}

function buildHostedAssetUploadDto_Args(v: HostedAssetUploadDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeLong(1, v.assetId);
  writer.writeString(2, v.uploadUrl);
  writer.writeBool(3, v.alreadyExists);
  writer.writeString(4, v.conflictCode);
  writer.writeString(5, v.message);
  return writer.finish(6);
}

function buildHostedAssetUploadRequestDto_Args(v: HostedAssetUploadRequestDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  writer.writeString(1, v.idempotencyKey);
  writer.writeString(2, v.contentHash);
  writer.writeString(3, v.mimeType);
  writer.writeLong(4, v.sizeBytes);
  return writer.finish(5);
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

export interface CreateAssetUploadParams {
  request: HostedAssetUploadRequestDto;
}

export interface ConfirmAssetUploadParams {
  confirm: HostedAssetConfirmDto;
}

export interface GetAssetDownloadParams {
  args: HostedAssetDownloadArgsDto;
}

export interface ListAssetsParams {
  workspaceId: string;
}

function buildCreateAssetUpload_Args(v: CreateAssetUploadParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedAssetUploadRequestDto_Args(v.request));
  return writer.finish(1);
}

function buildConfirmAssetUpload_Args(v: ConfirmAssetUploadParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedAssetConfirmDto_Args(v.confirm));
  return writer.finish(1);
}

function buildGetAssetDownload_Args(v: GetAssetDownloadParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTable(0, buildHostedAssetDownloadArgsDto_Args(v.args));
  return writer.finish(1);
}

function buildListAssets_Args(v: ListAssetsParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.workspaceId);
  return writer.finish(1);
}

export interface HostedassetRpc {
  createAssetUpload(request: HostedAssetUploadRequestDto): Promise<HostedAssetUploadDto>;
  confirmAssetUpload(confirm: HostedAssetConfirmDto): Promise<HostedMutationResultDto>;
  getAssetDownload(args: HostedAssetDownloadArgsDto): Promise<HostedAssetDownloadDto>;
  listAssets(workspaceId: string): Promise<HostedAssetListDto>;
}

export function createHostedassetRpc(client: RpcClient): HostedassetRpc {
  return {
    createAssetUpload(request) {
      return client.rpc('hostedasset.create_asset_upload', { request }, buildCreateAssetUpload_Args, (data) => decodeHostedAssetUploadDto(new FlatBufferReader(data)));
    },
    confirmAssetUpload(confirm) {
      return client.rpc('hostedasset.confirm_asset_upload', { confirm }, buildConfirmAssetUpload_Args, (data) => decodeHostedMutationResultDto(new FlatBufferReader(data)));
    },
    getAssetDownload(args) {
      return client.rpc('hostedasset.get_asset_download', { args }, buildGetAssetDownload_Args, (data) => decodeHostedAssetDownloadDto(new FlatBufferReader(data)));
    },
    listAssets(workspaceId) {
      return client.rpc('hostedasset.list_assets', { workspaceId }, buildListAssets_Args, (data) => decodeHostedAssetListDto(new FlatBufferReader(data)));
    },
  };
}
";
}
