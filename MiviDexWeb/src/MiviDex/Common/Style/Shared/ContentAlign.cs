namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The anchor of an element on the screen, on a three by three grid. Written as its number.
/// </summary>
public enum ContentAlign
{
    TopLeft,
    TopCenter,
    TopRight,
    MiddleLeft,
    Center,
    MiddleRight,
    BottomLeft,
    BottomCenter,
    BottomRight,

    // The other spellings the style files use.
    Left = MiddleLeft,
    Middle = Center,
    CENTER = Center,
    CenterContent = Center,
    FlexStart = MiddleLeft,
    Bottom = BottomCenter,
    BottomMiddle = BottomCenter
}
