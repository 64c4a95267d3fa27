using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Config;
using MiviDex.Common.Hotkey;
using MiviDex.Web.Controllers;
using MiviDex.Web.Rpc;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Cinematics;

public class CinematicHotkeyTests
{
    [Fact]
    public void Hotkey_settings_are_read_changed_and_persisted_through_the_settings_endpoint()
    {
        using var services = CinematicsTestHost.Build();
        var controller = new CinematicHotkeySettingsController(
            services.GetRequiredService<CinematicHotkeyConfig>(), services.GetRequiredService<CinematicHotkeyHandler>());

        Assert.IsType<OkResult>(controller.Update(new CinematicHotkeySettingsDto
        {
            HotkeysEnabled = false,
            Hotkeys = [new CinematicActionHotkeyBinding { Hotkey = "F9", HotkeyCode = "F9", Modifiers = ["Ctrl"], Action = CinematicHotkeyAction.PlayArmed }],
            SequenceHotkeys = [new CinematicSequenceHotkeyBinding { Hotkey = "F10", HotkeyCode = "F10", SequenceName = "Intro" }],
            RandomRecentHistorySize = 5,
        }));

        // Get returns the values just stored by Update, not the defaults.
        var read = Assert.IsType<CinematicHotkeySettingsDto>(Assert.IsType<OkObjectResult>(controller.Get()).Value);
        Assert.False(read.HotkeysEnabled);
        Assert.Equal(5, read.RandomRecentHistorySize);
        // The file holds the change, as the next start reads it.
        var reloaded = ConfigUtils.LoadConfig<CinematicHotkeyConfig>();
        Assert.False(reloaded.HotkeysEnabled);
        Assert.Equal(CinematicHotkeyAction.PlayArmed, Assert.Single(reloaded.Hotkeys).Action);
        Assert.Equal("Intro", Assert.Single(reloaded.SequenceHotkeys).SequenceName);

        // Writes default settings back. The test saves to the real config file, and the next start
        // would otherwise read these bindings.
        controller.Update(new CinematicHotkeySettingsDto());
    }

    [Fact]
    public async Task The_bound_arm_hotkey_arms_the_selected_cinematic()
    {
        using var services = CinematicsTestHost.Build();
        var rpc = services.GetRequiredService<CinematicsRpcImpl>();
        var config = services.GetRequiredService<CinematicHotkeyConfig>();
        var first = await rpc.CreateCinematic("First");
        var selected = await rpc.CreateCinematic("Selected");
        // Only the ArmSelected binding is set. It has no modifiers, so only a bare F8 matches it.
        config.UpdateHotkeys([new CinematicActionHotkeyBinding { Hotkey = "F8", HotkeyCode = "F8", Action = CinematicHotkeyAction.ArmSelected }], [], [], 3);
        // The selected cinematic is the second one created, so arming cannot pass by picking the
        // first or the only one.
        config.SetSelectedCinematic(selected.Id);
        var source = new CinematicHotkeySource(config);
        var handler = services.GetRequiredService<CinematicHotkeyHandler>();
        // Started before any key press and stopped in finally, so no handler keeps running after
        // the test, even when an assertion fails.
        await handler.StartAsync(CancellationToken.None);
        try
        {
            Assert.True(source.IsEnabled && source.HasBindings);
            // Shift+F8 does not match the modifier-less binding. HandleKeyDown reports it
            // unhandled, and nothing is armed.
            Assert.False(source.HandleKeyDown(new KeyWithModifiers("F8", Shift: true)));
            Assert.False((await rpc.GetPlaybackStatus()).Armed);

            Assert.True(source.HandleKeyDown(new KeyWithModifiers("F8")));
            var playback = await rpc.GetPlaybackStatus();
            Assert.True(playback.Armed);
            Assert.Equal(selected.Id, playback.CinematicId);
        }
        finally
        {
            await handler.StopAsync(CancellationToken.None);
            // Bindings and the selection are cleared even on failure, because the config outlives
            // this test.
            config.UpdateHotkeys([], [], [], 3);
            config.SetSelectedCinematic(null);
            await rpc.DeleteCinematic(first.Id!);
            await rpc.DeleteCinematic(selected.Id!);
        }
    }
}
