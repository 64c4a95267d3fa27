using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Services.Login;
using MiviDex.Host.Abstractions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Host.Services;

/// <summary>
/// Shows the startup window and starts the sign-in flow when the host starts; once the user has
/// signed in it hands over to the host program's startup handler, which starts the app proper.
/// </summary>
public class StartupService : IHostedService
{
    private readonly IAppStartupHandler _startupHandler;
    private readonly IUiDispatcher _uiDispatcher;
    private readonly IStartupSplash _startupSplash;
    private readonly ILoginService _loginService;
    private readonly ILogger<StartupService> _logger;
    private readonly CancellationTokenSource _stopping = new();

    public StartupService(IAppStartupHandler startupHandler, IUiDispatcher uiDispatcher, IStartupSplash startupSplash,
        ILoginService loginService, ILogger<StartupService> logger)
    {
        _startupHandler = startupHandler;
        _uiDispatcher = uiDispatcher;
        _startupSplash = startupSplash;
        _loginService = loginService;
        _logger = logger;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // Subscribed before the flow starts, so a sign-in that completes at once is not missed.
        _loginService.OnLoginAuthCompleted += OnLoginAuthCompleted;
        await _uiDispatcher.InvokeAsync(_startupSplash.Show);

        if (!await _loginService.RestartLoginFlowAsync())
        {
            _logger.LogError("Could not start the login flow");
        }
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _loginService.OnLoginAuthCompleted -= OnLoginAuthCompleted;
        _stopping.Cancel();
        _startupHandler.CloseMainWindow();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Async void because it is an event handler; a failed startup is logged, not thrown into the
    /// login service.
    /// </summary>
    private async void OnLoginAuthCompleted(object? sender, CredentialsConfig credentials)
    {
        try
        {
            await _startupHandler.OnLoginCompletedAsync(_stopping.Token);
        }
        catch (OperationCanceledException) when (_stopping.IsCancellationRequested)
        {
            _logger.LogDebug("Startup after login cancelled because the host is stopping");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Application startup after login failed");
        }
    }
}
