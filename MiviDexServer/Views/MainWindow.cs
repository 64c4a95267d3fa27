using MiviDex.Server;

namespace MiviDex.Interface.Views.Windows;

/// <summary>
/// Stand-in for the WPF shell's main window (002 MainWindow) in the headless program: there is no
/// screen, so it is only kept by <see cref="HeadlessWindowService"/> once registered; showing and
/// activating it change nothing.
/// </summary>
public sealed class MainWindow : HeadlessWindowService.HeadlessWindow
{
    public void Show()
    {
    }

    public void Activate()
    {
    }
}
