using System.Collections.Concurrent;

namespace MiviDex.Common.Http.WS;

/// <summary>
/// The message classes that clients may send, keyed by their wire type. A received message whose
/// type is not registered here is dropped.
/// </summary>
public static class WebsocketMessageCollection
{
    private static readonly ConcurrentDictionary<string, Type> MessageTypes = new(StringComparer.Ordinal);

    /// <summary>
    /// The wire type is read from a fresh instance, so T needs a parameterless constructor.
    /// </summary>
    public static void RegisterMessageType<T>() where T : IWebsocketMessage, new()
    {
        MessageTypes[new T().Type] = typeof(T);
    }

    public static bool TryGetMessageType(string type, out Type messageType)
    {
        return MessageTypes.TryGetValue(type, out messageType!);
    }
}
