namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The CSS object-fit of an ImageStyle.
/// </summary>
public enum ObjectFit
{
    Fill,
    Contain,
    Cover,
    None,
    ScaleDown,

    // The other spelling the style files use.
    CONTAIN = Contain
}
