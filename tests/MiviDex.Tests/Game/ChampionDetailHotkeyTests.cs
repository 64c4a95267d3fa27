using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Hotkey;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Services;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.Ingame.State.Serialization.ChampionDetail;
using MiviDex.Tests.Ingame;

namespace MiviDex.Tests.Game;

public class ChampionDetailHotkeyTests
{
    [Fact]
    public async Task The_champion_detail_hotkey_pins_its_player_while_the_host_runs()
    {
        await using var host = await IngameTestHost.StartAsync();
        var manager = host.Services.GetRequiredService<IngameSerializationManager>();
        host.Services.GetRequiredService<IngameController>().StartMocking();
        var championDetail = new ChampionDetailController(host.Services.GetRequiredService<IngameController>(), manager, NullLogger<ChampionDetailController>.Instance);
        var services = new IngameStyleDependentServicesManager(championDetail);

        await services.StartAsync(CancellationToken.None);
        // Index 7 switches the detail to manual mode on that player and shows the overlay.
        HotkeyEventBus.FireChampionDetailHotkey(7);
        var state = manager.GetChampionDetailStateSnapshot();
        Assert.Equal((ChampionDetailMode.Manual, 7, true), (state.Mode, state.ManualPlayerIndex, state.OverlayVisible));
        // The published state carries the same player index.
        Assert.Equal(7, manager.PublishState()!.State.ChampionDetailPlayerIndex);

        // Stopped with the host, the hotkey no longer reaches the overlay.
        await services.StopAsync(CancellationToken.None);
        HotkeyEventBus.FireChampionDetailHotkey(2);
        // Still 7: the press with index 2 changed nothing.
        Assert.Equal(7, manager.GetChampionDetailStateSnapshot().ManualPlayerIndex);
    }
}
