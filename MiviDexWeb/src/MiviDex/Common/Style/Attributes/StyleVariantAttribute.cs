using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Common.Style.Attributes;

/// <summary>
/// Marks a style variant class. OutDir is the overlay phase folder ("ingame", "pregame",
/// "postgame"), TypeIdentifier the key its stored variants are found under, Category the group the
/// editor lists it in, Uri the overlay page that shows it, MinimumFeature the feature needed to use it.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class StyleVariantAttribute : Attribute
{
    public string OutDir { get; set; } = "";
    public string TypeIdentifier { get; set; } = "";
    public string Category { get; set; } = "";
    public string? Uri { get; set; }
    public StyleVariantFormat Format { get; set; } = StyleVariantFormat.Json;

    /// <summary>
    /// Unknown means not set.
    /// </summary>
    public Feature MinimumFeature { get; set; } = Feature.Unknown;

    /// <summary>
    /// MinimumFeature, where a variant sets none no feature is needed.
    /// </summary>
    public Feature EffectiveMinimumFeature => MinimumFeature == Feature.Unknown ? Feature.None : MinimumFeature;
}
