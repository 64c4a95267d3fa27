using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Common.Utils;

/// <summary>
/// Copies values between objects by their public properties.
/// </summary>
public static class ReflectionUtils
{
    /// <summary>
    /// Sets every public writable property of target that source has under the same name and a
    /// type target can hold, to source's value.
    /// </summary>
    public static void CopyProperties(object source, object target)
    {
        foreach (var targetProperty in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!targetProperty.CanWrite || targetProperty.GetIndexParameters().Length > 0)
            {
                continue;
            }

            var sourceProperty = source.GetType().GetProperty(targetProperty.Name, BindingFlags.Public | BindingFlags.Instance);
            if (sourceProperty is null || !sourceProperty.CanRead || sourceProperty.GetIndexParameters().Length > 0
                || !targetProperty.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
            {
                continue;
            }

            targetProperty.SetValue(target, sourceProperty.GetValue(source));
        }
    }

    /// <summary>
    /// Like <see cref="CopyProperties"/>, but copies only the properties whose key the JSON object
    /// payload holds (matched by the JSON name or, ignoring case, the property name), so a partial
    /// payload leaves the other properties of target as they are.
    /// </summary>
    public static void CopyPresentProperties(object source, object target, JsonElement payload)
    {
        var keys = payload.EnumerateObject().Select(p => p.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var targetProperty in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            var jsonName = targetProperty.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name ?? targetProperty.Name;
            if (!targetProperty.CanWrite || targetProperty.GetIndexParameters().Length > 0 || !keys.Contains(jsonName))
            {
                continue;
            }

            var sourceProperty = source.GetType().GetProperty(targetProperty.Name, BindingFlags.Public | BindingFlags.Instance);
            if (sourceProperty is null || !sourceProperty.CanRead || sourceProperty.GetIndexParameters().Length > 0
                || !targetProperty.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
            {
                continue;
            }

            targetProperty.SetValue(target, sourceProperty.GetValue(source));
        }
    }
}
