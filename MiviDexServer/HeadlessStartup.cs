using MiviDex.Common.Window;
using MiviDex.Host.Abstractions;
using MiviDex.Web.Services;

namespace MiviDex.Server;

/// <summary>
/// Stand-in for the WPF shell's UI dispatcher and startup window (001 WpfUiDispatcher,
/// WpfStartupSplash) in the headless program: there is no UI thread, so work runs at once, and the
/// startup window is only opened in <see cref="HeadlessWindowService"/>.
/// </summary>
public sealed class HeadlessStartup(IWindowService windowService) : IUiDispatcher, IStartupSplash
{
    public void Invoke(Action callback) => callback();

    public Task InvokeAsync(Action callback)
    {
        callback();
        return Task.CompletedTask;
    }

    public Task<T> InvokeAsync<T>(Func<T> callback) => Task.FromResult(callback());

    public void Show() => windowService.OpenWindow(WindowType.Startup);
}
