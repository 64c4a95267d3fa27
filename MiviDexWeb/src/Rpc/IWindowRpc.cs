/*
 * Declares the window channel contract, whose single call asks to open a URL in a browser and
 * returns a bool.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

[FlatBuffersRpc("window")]
public interface IWindowRpc
{
    Task<bool> OpenInBrowser(string url);
}
