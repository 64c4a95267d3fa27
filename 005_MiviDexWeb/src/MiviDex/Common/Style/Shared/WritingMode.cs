namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The CSS writing-mode of a TextStyle.
/// </summary>
public enum WritingMode
{
    HorizontalTb,
    VerticalRl,
    VerticalLr
}
