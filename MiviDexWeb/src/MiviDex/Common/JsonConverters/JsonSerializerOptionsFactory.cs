using System.Text.Json;
using System.Text.Json.Serialization;
using Farsight.Auth;

namespace MiviDex.Common.JsonConverters;

/// <summary>
/// Serializer options for the messages the socket servers and feeds send to the overlays: the
/// same names, number handling and converters as the REST controllers' JSON (Startup), unindented,
/// with [Tier]-marked members left out above the user's tier.
/// </summary>
public static class JsonSerializerOptionsFactory
{
    public static JsonSerializerOptions Create(IFeatureProvider? featureProvider)
    {
        var options = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            IgnoreReadOnlyFields = true,
            TypeInfoResolver = new TierAwareTypeInfoResolver()
        };
        options.Converters.Add(new JsonColorConverter());
        options.Converters.Add(new GuidJsonConverter());
        options.Converters.Add(new LogLevelToIntJsonConverter());
        return options;
    }
}
