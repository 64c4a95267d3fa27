using MiviDex.Web.Services;

namespace MiviDex.Interface.ViewModels.Windows;

/// <summary>
/// Which window a web window is; the window service sets it before showing the window.
/// </summary>
public class WebWindowViewModel
{
    public WindowType WindowType { get; set; } = WindowType.WebView;
}
