using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MiviDex.Host.Shell;

/// <summary>
/// The small window shown while the app starts, until the login or main window takes over.
/// </summary>
public class StartupWindow : ShellWindow
{
    public StartupWindow()
    {
        Title = "MiviDex";
        Width = 420;
        Height = 220;
        ResizeMode = ResizeMode.NoResize;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Background = new SolidColorBrush(Color.FromRgb(0x26, 0x26, 0x28));
        Content = new TextBlock
        {
            Text = "Starting...",
            Foreground = Brushes.White,
            FontSize = 18,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
    }

    protected override bool IsResizeHitTestEnabled => false;
}
