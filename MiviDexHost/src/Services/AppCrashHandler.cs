using MiviDex.Host.Abstractions;
using Microsoft.Extensions.Hosting;

namespace MiviDex.Host.Services;

/// <summary>
/// Keeps the registered exception handler hooked while the host runs.
/// </summary>
public class AppCrashHandler : IHostedService
{
    private readonly IExceptionHandler _exceptionHandler;

    public AppCrashHandler(IExceptionHandler exceptionHandler)
    {
        _exceptionHandler = exceptionHandler;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // The handler is hooked on start and unhooked on stop, so it is active only while the host
        // runs. Both calls finish before their completed task is returned.
        _exceptionHandler.Register();
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _exceptionHandler.Unregister();
        return Task.CompletedTask;
    }
}
