using MiviDex.Common.Style.Shared;

namespace MiviDex.GameLib.Ingame.Utility;

public static class ResourceTypeExtensions
{
    /// <summary>
    /// The resource a snapshot names (case ignored): None when it names none, FallbackResource
    /// when the name is one the overlays have no style for.
    /// </summary>
    public static ResourceType Parse(this string? resourceName)
    {
        if (string.IsNullOrWhiteSpace(resourceName))
            return ResourceType.None;
        return Enum.TryParse<ResourceType>(resourceName, true, out var type) && Enum.IsDefined(type)
            ? type
            : ResourceType.FallbackResource;
    }
}
