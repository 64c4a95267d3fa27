/*
 * Carries the current connection id and client id in AsyncLocal slots, so values set by Set flow
 * into awaited continuations of that code; Clear resets them to Guid.Empty and null.
 */
namespace MiviDex.Rpc;

public static class RpcContext
{
    private static readonly AsyncLocal<Guid> _connectionId = new();
    private static readonly AsyncLocal<string?> _clientId = new();

    public static Guid CurrentConnectionId => _connectionId.Value;
    public static string? CurrentClientId => _clientId.Value;

    internal static void Set(Guid connectionId, string? clientId)
    {
        _connectionId.Value = connectionId;
        _clientId.Value = clientId;
    }

    internal static void Clear()
    {
        _connectionId.Value = Guid.Empty;
        _clientId.Value = null;
    }
}
