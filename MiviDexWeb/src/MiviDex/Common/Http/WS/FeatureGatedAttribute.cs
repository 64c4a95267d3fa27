using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Common.Http.WS;

/// <summary>
/// Marks a websocket message class that is only sent to users whose features include
/// RequiredFeature (see WebsocketMessageTierHelper).
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class FeatureGatedAttribute : Attribute
{
    public FeatureGatedAttribute(Feature requiredFeature)
    {
        RequiredFeature = requiredFeature;
    }

    public Feature RequiredFeature { get; }
}
