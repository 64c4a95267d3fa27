using Farsight;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.Config;
using MiviDex.Host.Services;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Tests.Host;

public class GameCameraZoomServiceTests
{
    [Fact]
    public async Task CameraSettingsReachTheGameOnStartAndTheZoomUnlockOnlyWithItsFeature()
    {
        var config = new GameCameraConfig { AutoUnlockZoomOnConnect = true, FixSpectatorGoldFloatingText = true };
        var credentials = new CredentialsConfig();
        var service = new GameCameraZoomService(config, credentials, NullLogger<GameCameraZoomService>.Instance);
        // Starting from a disconnected game makes the first Connect below a fresh connection the
        // service sees.
        LeagueConnector.Disconnect();
        await service.StartAsync(CancellationToken.None);
        try
        {
            // A free account: the floating-text fix is sent, the zoom stays locked.
            LeagueConnector.Connect();
            Assert.Null(LeagueConnector.CameraZoomUnlocked);
            Assert.True(LeagueConnector.SpectatorGoldFloatingTextFixEnabled);
            LeagueConnector.Disconnect();

            // A signed-in session holding the zoom-unlock feature is what lets the unlock be sent.
            credentials.SetSession(EmailPasswordAuth.ProviderName, "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
            credentials.SetFeatures([nameof(Feature.GameCameraZoomUnlock)]);
            // Changed after start, yet applied at the next connect: settings are read on each
            // connection.
            config.FixSpectatorGoldFloatingText = false;
            LeagueConnector.Connect();
            Assert.True(LeagueConnector.CameraZoomUnlocked);
            Assert.False(LeagueConnector.SpectatorGoldFloatingTextFixEnabled);
        }
        finally
        {
            await service.StopAsync(CancellationToken.None);
            LeagueConnector.Disconnect();
        }
    }
}
