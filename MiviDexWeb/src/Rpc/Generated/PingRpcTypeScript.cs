namespace MiviDex.Web.Rpc.Generated;

public static class PingRpcTypeScript
{
    public const string Source = @"
// Auto-generated RPC client for ping
// DO NOT EDIT — regenerate from C# interface IPingRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface EchoParams {
  message: string;
}

function buildEcho_Args(v: EchoParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.message);
  return writer.finish(1);
}

export interface PingRpc {
  echo(message: string): Promise<string>;
}

export function createPingRpc(client: RpcClient): PingRpc {
  return {
    echo(message) {
      return client.rpc('ping.echo', { message }, buildEcho_Args, (data) => new FlatBufferReader(data).readString(0) ?? '');
    },
  };
}
";
}
