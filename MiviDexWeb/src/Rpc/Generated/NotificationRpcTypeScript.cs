namespace MiviDex.Web.Rpc.Generated;

public static class NotificationRpcTypeScript
{
    public const string Source = @"
// Auto-generated RPC client for notify
// DO NOT EDIT — regenerate from C# interface INotificationRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface NotificationDto {
  id: string;
  title: string;
  message: string;
  acceptLabel: string;
  declineLabel?: string | null;
  args: (string | null)[];
}

function decodeNotificationDto(r: FlatBufferReader): NotificationDto {
  return {
    id: r.readString(6) ?? '',
    title: r.readString(1) ?? '',
    message: r.readString(2) ?? '',
    acceptLabel: r.readString(3) ?? '',
    declineLabel: r.readString(4),
    args: r.readStringVector(5) ?? [],
  };
}

function buildNotificationDto_Args(v: NotificationDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(1, v.title);
  writer.writeString(2, v.message);
  writer.writeString(3, v.acceptLabel);
  writer.writeString(4, v.declineLabel);
  writer.writeStringVector(5, v.args);
  writer.writeString(6, v.id);
  return writer.finish(7);
}

export interface RespondParams {
  id: string;
  accepted: boolean;
}

function buildRespond_Args(v: RespondParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(1, v.accepted);
  writer.writeString(2, v.id);
  return writer.finish(3);
}

export interface NotifyRpc {
  subscribe(): Promise<RpcSubscription<NotificationDto>>;
  respond(id: string, accepted: boolean): Promise<void>;
}

export function createNotifyRpc(client: RpcClient): NotifyRpc {
  return {
    subscribe() {
      return client.subscribe('notify.subscribe', {  }, undefined, (data) => decodeNotificationDto(new FlatBufferReader(data)));
    },
    respond(id, accepted) {
      return client.rpc('notify.respond', { id, accepted }, buildRespond_Args);
    },
  };
}
";
}
