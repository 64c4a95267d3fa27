namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The CSS writing-mode of a TextStyle.
/// </summary>
public enum WritingMode
{
    HorizontalTb,
    VerticalRl,
    VerticalLr,

    // The other spellings the style files use.
    HORIZONTAL_TB = HorizontalTb,
    Horizontal = HorizontalTb
}
