/*
 * Resolves a port conflict by showing a modal port configuration dialog on the UI thread. It then
 * reports the port that WebAppGlobals holds once the dialog has closed.
 */
using MiviDex.Host.Abstractions;
using MiviDex.Interface.Views.Windows;
using MiviDex.Web;
using MiviDex.Web.Config;
using Microsoft.Extensions.Logging;

namespace MiviDex.Interface.Services.WpfAbstractions;

/// <summary>
/// WPF implementation of <see cref="IPortConflictHandler"/> that prompts
/// the user via <see cref="PortConfigWindow"/> when the default port is occupied.
/// </summary>
internal class WpfPortConflictHandler : IPortConflictHandler
{
    private readonly AppConfig _appConfig;
    private readonly ILogger<WpfPortConflictHandler> _logger;

    public WpfPortConflictHandler(AppConfig appConfig, ILogger<WpfPortConflictHandler> logger)
    {
        _appConfig = appConfig;
        _logger = logger;
    }

    public Task<uint> ResolvePortConflictAsync(uint desiredPort)
    {
        // The completion source lets a caller on any thread await a result that is produced on the
        // main thread.
        var tcs = new TaskCompletionSource<uint>();

        App.RunOnMainThread(() =>
        {
            var window = new PortConfigWindow(_appConfig, desiredPort, _logger, () =>
            {
            });
            window.ShowDialog();
            // The result is read from WebAppGlobals.Port after the dialog closes, not taken from
            // desiredPort.
            tcs.SetResult(WebAppGlobals.Port);
        });

        return tcs.Task;
    }
}
