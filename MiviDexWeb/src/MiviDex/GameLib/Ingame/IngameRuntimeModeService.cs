using MiviDex.Common.Runtime;
using MiviDex.GameLib.Ingame.Config;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.Ingame;

/// <summary>
/// Follows the runtime mode with the in-game component: in Inactive mode no game is followed and
/// no mocked game runs; back in another mode the component follows the game again when its setting
/// has it on.
/// </summary>
public sealed class IngameRuntimeModeService : IHostedService
{
    private readonly BroadcastRuntimeContext _runtimeContext;
    private readonly IngameController _ingameController;
    private readonly IngameConfigFile _config;
    private readonly ILogger<IngameRuntimeModeService> _logger;

    public IngameRuntimeModeService(BroadcastRuntimeContext runtimeContext, IngameController ingameController,
        IngameConfigFile config, ILogger<IngameRuntimeModeService> logger)
    {
        _runtimeContext = runtimeContext;
        _ingameController = ingameController;
        _config = config;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _runtimeContext.ModeChanged += OnModeChanged;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _runtimeContext.ModeChanged -= OnModeChanged;
        return Task.CompletedTask;
    }

    private void OnModeChanged(BroadcastRuntimeMode mode)
    {
        if (mode == BroadcastRuntimeMode.Inactive)
        {
            _logger.LogInformation("Runtime mode Inactive: in-game tracking paused");
            _ingameController.StopMocking();
            _ingameController.Disable(fromConfig: true);
        }
        else if (_config.ComponentEnabled)
        {
            _ = _ingameController.Enable(null, fromConfig: true);
        }
    }
}
