// Stand-in for the maker's Farsight.Auth library (not served by any registry): marks a serialized
// member as visible only from the given tier on (read by TierAwareTypeInfoResolver).
namespace Farsight.Auth;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class TierAttribute(Tier minimumTier) : Attribute
{
    public Tier MinimumTier { get; } = minimumTier;
}
