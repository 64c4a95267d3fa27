using MiviDex.Web.Services;

namespace MiviDex.Common.Constants;

/// <summary>
/// The size a window opens at when no placement of it has been saved yet.
/// </summary>
public static class WindowDefaults
{
    public static (double Width, double Height) GetDefaultSize(this WindowType type) => type switch
    {
        WindowType.Main => (1600, 900),
        WindowType.Startup => (420, 220),
        WindowType.Login => (520, 760),
        WindowType.Settings => (1200, 800),
        WindowType.Console => (900, 600),
        _ => (1280, 800)
    };
}
