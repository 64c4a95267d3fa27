using System.Collections.Concurrent;
using MiviDex.Common.Window;
using MiviDex.Web.Services;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Server;

/// <summary>
/// Stand-in for the WPF shell's windows (002 WindowManager) in the headless program: there is no
/// screen, so a window is only remembered with the page it was asked to show. Focus, minimize and
/// maximize change nothing; a restart stops the program.
/// </summary>
public sealed class HeadlessWindowService(ILogger<HeadlessWindowService> logger, IHostApplicationLifetime lifetime) : IWindowService
{
    private readonly ConcurrentDictionary<WindowType, HeadlessWindow> _windows = new();

    public bool IsRestarting { get; private set; }

    public object FocusWindow(WindowType windowType) => GetWindow(windowType)!;

    public object OpenWindow(WindowType windowType, WindowType? parentWindow = null) =>
        _windows.GetOrAdd(windowType, _ => new HeadlessWindow());

    public INavigatableWindow OpenWebWindow(WindowType windowType, WindowType? parentWindow = null, string? url = null)
    {
        var window = _windows.GetOrAdd(windowType, _ => new HeadlessWindow());
        if (url != null) window.Navigate(url);
        logger.LogInformation("No screen here: the {Window} window would show {Url}", windowType, window.Url);
        return window;
    }

    public void CloseWindow(WindowType windowType) => _windows.TryRemove(windowType, out _);

    public void RegisterWindow(WindowType windowType, object window)
    {
        if (window is HeadlessWindow headless) _windows.TryAdd(windowType, headless);
    }

    public void MinimizeWindow(WindowType windowType)
    {
    }

    public bool? MaximizeWindow(WindowType windowType) => _windows.ContainsKey(windowType) ? false : null;

    public object? GetWindow(WindowType windowType) => _windows.GetValueOrDefault(windowType);

    public void BeginRestart() => IsRestarting = true;

    public void Restart() => lifetime.StopApplication();

    public class HeadlessWindow : INavigatableWindow
    {
        public string? Url { get; private set; }

        public void Navigate(string url) => Url = url;
    }
}
