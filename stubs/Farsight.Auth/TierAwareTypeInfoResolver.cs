// Stand-in for the maker's Farsight.Auth library (not served by any registry): a JSON resolver
// that leaves out [Tier]-marked members above the current tier. It has no feature source of its
// own, so the current tier is Free and every member marked above Free is left out.
using System.Text.Json.Serialization.Metadata;

namespace Farsight.Auth;

public sealed class TierAwareTypeInfoResolver : DefaultJsonTypeInfoResolver
{
    private const Tier CurrentTier = Tier.Free;

    public TierAwareTypeInfoResolver()
    {
        Modifiers.Add(RemoveHiddenMembers);
    }

    private static void RemoveHiddenMembers(JsonTypeInfo typeInfo)
    {
        if (typeInfo.Kind != JsonTypeInfoKind.Object)
            return;

        for (var i = typeInfo.Properties.Count - 1; i >= 0; i--)
        {
            var tier = typeInfo.Properties[i].AttributeProvider?
                .GetCustomAttributes(typeof(TierAttribute), true)
                .OfType<TierAttribute>()
                .FirstOrDefault();
            if (tier != null && tier.MinimumTier > CurrentTier)
                typeInfo.Properties.RemoveAt(i);
        }
    }
}
