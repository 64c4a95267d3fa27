using MiviDex.Common.Window;

namespace MiviDex.Web.Services;

public interface IWindowService
{
    object FocusWindow(WindowType windowType);
    object OpenWindow(WindowType windowType, WindowType? parentWindow = null);
    /// <summary>
    /// The url is optional; a parent window may be given.
    /// </summary>
    INavigatableWindow OpenWebWindow(WindowType windowType, WindowType? parentWindow = null, string? url = null);
    void CloseWindow(WindowType windowType);
    void RegisterWindow(WindowType windowType, object window);
    void MinimizeWindow(WindowType windowType);
    /// <summary>
    /// Nullable result; the meaning of null is left to implementations.
    /// </summary>
    bool? MaximizeWindow(WindowType windowType);
    object? GetWindow(WindowType windowType);

    // Restart coordination
    bool IsRestarting { get; }
    /// <summary>
    /// Call BeginRestart first so IsRestarting is set before Restart runs.
    /// </summary>
    void BeginRestart();
    void Restart();
}

/// <summary>
/// Backed by a byte, so values past 255 cannot be added.
/// </summary>
public enum WindowType : byte
{
    Main,
    Startup,
    Login,
    Settings,

    Drawing,
    ScriptEditor,
    Console,
    SceneEditor,

    // The other names the back end and the shell use for the windows above, and the shell's own
    // web view window.
    Home = Main,
    SceneConsole = Console,
    Telestrator = Drawing,
    MainWindow = Main,
    Loading = Startup,
    PowerSettings = Drawing,
    Scripts = ScriptEditor,
    ConsoleLogs = Console,
    LiveGameWindow = SceneEditor,
    WebView
}
