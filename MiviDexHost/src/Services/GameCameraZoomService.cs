/*
 * Reacts to each game start reported by LeagueConnector. It unlocks camera zoom when allowed and
 * always sends the spectator gold floating-text setting. The handler is attached to the static
 * GameStarted event in StartAsync and detached in StopAsync. Both requests are fired without
 * waiting, and each one catches and logs its own failures.
 */
using MiviDex.Common.Config;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight;
using Farsight.Auth;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Host.Services;

internal sealed class GameCameraZoomService : IHostedService
{
    private readonly GameCameraConfig _config;
    private readonly IFeatureProvider _featureProvider;
    private readonly ILogger<GameCameraZoomService> _logger;

    public GameCameraZoomService(GameCameraConfig config, IFeatureProvider featureProvider, ILogger<GameCameraZoomService> logger)
    {
        _config = config;
        _featureProvider = featureProvider;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        LeagueConnector.GameStarted += OnGameStarted;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        LeagueConnector.GameStarted -= OnGameStarted;
        return Task.CompletedTask;
    }

    internal static bool ShouldUnlockOnConnect(GameCameraConfig settings, IFeatureProvider features)
    {
        // Both the config switch and the feature must be on. The method is static and reads only
        // its arguments.
        return settings.AutoUnlockZoomOnConnect && features.HasFeature(Feature.GameCameraZoomUnlock);
    }

    private void OnGameStarted(object? sender, NativeGameStartedEventArgs e)
    {
        if (ShouldUnlockOnConnect(_config, _featureProvider))
        {
            // The tasks are discarded, so the handler returns at once and neither request waits
            // for the other. The try/catch inside each method keeps their exceptions from going
            // unobserved.
            _ = UnlockZoomAsync();
        }

        _ = ApplySpectatorGoldFloatingTextFixAsync();
    }

    private async Task UnlockZoomAsync()
    {
        try
        {
            if (await LeagueConnector.SetCameraZoomUnlocked(true))
            {
                _logger.LogInformation("Game camera zoom unlocked automatically");
            }
            else
            {
                _logger.LogWarning("Game rejected the automatic camera zoom unlock request");
            }
        }
        catch (Exception exception)
        {
            _logger.LogWarning(exception, "Failed to unlock game camera zoom automatically");
        }
    }

    private async Task ApplySpectatorGoldFloatingTextFixAsync()
    {
        try
        {
            // Sent on every game start with whatever the config holds, true or false, with no
            // feature check. A false return means the game refused the setting.
            if (!await LeagueConnector.SetSpectatorGoldFloatingTextFixEnabled(_config.FixSpectatorGoldFloatingText))
            {
                _logger.LogWarning("Game rejected the spectator gold floating-text fix setting");
            }
        }
        catch (Exception exception)
        {
            _logger.LogWarning(exception, "Failed to apply the spectator gold floating-text fix setting");
        }
    }
}
