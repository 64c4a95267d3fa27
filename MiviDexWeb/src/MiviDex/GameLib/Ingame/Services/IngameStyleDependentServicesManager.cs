using MiviDex.GameLib.Ingame.State.Serialization.ChampionDetail;
using Microsoft.Extensions.Hosting;

namespace MiviDex.GameLib.Ingame.Services;

/// <summary>
/// Starts the in-game services that act on the overlays' state from outside (the champion detail
/// hotkeys) with the host, and stops them with it.
/// </summary>
public sealed class IngameStyleDependentServicesManager : IHostedService
{
    private readonly ChampionDetailController _championDetailController;

    public IngameStyleDependentServicesManager(ChampionDetailController championDetailController)
    {
        _championDetailController = championDetailController;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _championDetailController.Start();
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _championDetailController.Stop();
        return Task.CompletedTask;
    }
}
