using System.ComponentModel;
using MiviDex.Host.Services;
using MiviDex.Web;

namespace MiviDex.Interface.ViewModels.Windows;

/// <summary>
/// What the main window shows: the web UI's address on the local back end, and the user agent its
/// browser controls send. The address follows the back end when it starts on another port.
/// </summary>
public class MainWindowViewModel : INotifyPropertyChanged
{
    private string _applicationUrl;
    private string _userAgent;

    public MainWindowViewModel(AppWebManager? webManager = null)
    {
        _applicationUrl = $"http://localhost:{WebAppGlobals.Port}{WebAppGlobals.WebUIEndpoint}";
        // The page tells the desktop app from a browser by the MiviDex token.
        _userAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) " +
                     $"Chrome/130.0.0.0 Safari/537.36 MiviDex/{WebAppGlobals.AppVersion}";
        if (webManager != null)
        {
            webManager.Started += (_, e) => ApplicationUrl = e.Url + WebAppGlobals.WebUIEndpoint;
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public string ApplicationUrl
    {
        get => _applicationUrl;
        set => SetField(ref _applicationUrl, value, nameof(ApplicationUrl));
    }

    public string UserAgent
    {
        get => _userAgent;
        set => SetField(ref _userAgent, value, nameof(UserAgent));
    }

    private void SetField(ref string field, string value, string propertyName)
    {
        if (field == value) return;
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
