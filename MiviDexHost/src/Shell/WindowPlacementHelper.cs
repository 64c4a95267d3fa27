using System.Windows;
using MiviDex.Host.Config;

namespace MiviDex.Host.Shell;

/// <summary>
/// Saves and restores where a window is, keeping a restored window on a visible screen.
/// </summary>
public static class WindowPlacementHelper
{
    public static WindowCache.WindowStateData Capture(Window window)
    {
        // RestoreBounds holds the normal-state bounds while the window is maximized or minimized.
        var bounds = window.WindowState == WindowState.Normal
            ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
            : window.RestoreBounds;
        return new WindowCache.WindowStateData
        {
            Left = bounds.Left,
            Top = bounds.Top,
            Width = bounds.Width,
            Height = bounds.Height,
            IsMaximized = window.WindowState == WindowState.Maximized
        };
    }

    /// <summary>
    /// A saved placement that no longer meets the virtual screen (a display was removed) is
    /// centred on the primary screen instead.
    /// </summary>
    public static void Apply(Window window, WindowCache.WindowStateData state)
    {
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Width = state.Width;
        window.Height = state.Height;
        window.Left = state.Left;
        window.Top = state.Top;

        var screen = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
            SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
        if (!screen.IntersectsWith(new Rect(state.Left, state.Top, state.Width, state.Height)))
        {
            CenterOnPrimary(window);
        }

        window.WindowState = state.IsMaximized ? WindowState.Maximized : WindowState.Normal;
    }

    /// <summary>
    /// Brings a window back into the primary screen's work area, shrinking it to fit.
    /// </summary>
    public static void CenterOnPrimary(Window window)
    {
        var area = SystemParameters.WorkArea;
        window.WindowState = WindowState.Normal;
        window.Width = Math.Min(window.Width, area.Width);
        window.Height = Math.Min(window.Height, area.Height);
        window.Left = area.Left + (area.Width - window.Width) / 2;
        window.Top = area.Top + (area.Height - window.Height) / 2;
    }
}
