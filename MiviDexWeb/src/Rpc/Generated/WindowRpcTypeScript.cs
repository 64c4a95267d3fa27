namespace MiviDex.Web.Rpc.Generated;

public static class WindowRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for window
// DO NOT EDIT — regenerate from C# interface IWindowRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface OpenInBrowserParams {
  url: string;
}

function buildOpenInBrowser_Args(v: OpenInBrowserParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.url);
  return writer.finish(1);
}

export interface WindowRpc {
  openInBrowser(url: string): Promise<boolean>;
}

export function createWindowRpc(client: RpcClient): WindowRpc {
  return {
    openInBrowser(url) {
      return client.rpc('window.open_in_browser', { url }, buildOpenInBrowser_Args, (data) => new FlatBufferReader(data).readBool(0));
    },
  };
}

""";
}
