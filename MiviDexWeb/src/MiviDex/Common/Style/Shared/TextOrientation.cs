namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The CSS text-orientation of a TextStyle.
/// </summary>
public enum TextOrientation
{
    Mixed,
    Upright,
    Sideways,

    // The other spelling the style files use: CSS's default orientation.
    Default = Mixed
}
