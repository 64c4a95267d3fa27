namespace MiviDex.Common.Style.Attributes;

/// <summary>
/// The phase folders style variants are stored in (StyleVariantAttribute.OutDir).
/// </summary>
public static class StyleOutDir
{
    public const string Pregame = "pregame";
    public const string Ingame = "ingame";
    public const string Postgame = "postgame";
}
