using Serilog;

namespace MiviDex.Rpc;

/// <summary>
/// Owns serialized method response bytes and disposes them when the caller is done.
/// </summary>
public struct RpcInvokeResult : IDisposable
{
    /// <summary>True when the method returned a response body.</summary>
    public bool HasResult;

    /// <summary>Serialized response bytes; caller owns disposal.</summary>
    public RpcBuffer Result;

    /// <inheritdoc />
    public void Dispose()
    {
        // Safe to call on a result with HasResult false only if disposing a default RpcBuffer is a
        // no-op; the router returns such results for null responses.
        Result.Dispose();
    }
}
