using Microsoft.AspNetCore.Mvc;
using MiviDex.Common.Config;
using MiviDex.Web.Controllers;
using NordeTecIPC.LeagueBroadcast.Common;

namespace MiviDex.Tests.Config;

public class SettingsConfigTests
{
    [Fact]
    public void Telestrator_vanish_settings_are_stored_and_announced()
    {
        var config = ConfigUtils.LoadConfig<TelestratorConfig>();
        var changes = 0;
        config.ConfigChanged += (_, _) => changes++;
        var controller = new TelestratorSettingsController(config);

        // The change event fires once per update.
        controller.UpdateVanishSettings(new TelestratorVanishDto { VanishTime = 4.5f, TimeMode = "gameTime" });

        Assert.Equal(1, changes);
        // A fresh load reads the stored file, so the check covers what was written, not only the
        // object in memory.
        var reloaded = ConfigUtils.LoadConfig<TelestratorConfig>();
        Assert.Equal(4.5f, reloaded.ResolvedDefaultVanishTime);
        Assert.Equal(StrokeTimeMode.GameTime, reloaded.ResolvedDefaultTimeMode);

        // A mode the drawing tool doesn't know falls back to the wall clock.
        config.UpdateDefaultVanishTime(-1f, "sometimes");
        // A negative vanish time resolves to 0.
        Assert.Equal(0f, config.ResolvedDefaultVanishTime);
        Assert.Equal(StrokeTimeMode.WallClock, config.ResolvedDefaultTimeMode);
    }

    [Fact]
    public void Mirror_time_offset_is_stored_unless_not_finite()
    {
        var controller = new MirrorSyncSettingsController(ConfigUtils.LoadConfig<MirrorSyncConfig>());

        Assert.IsType<OkResult>(controller.UpdateTimeOffset(new MirrorSyncSettingsController.TimeOffsetRequest { Seconds = -2.5 }));
        // NaN is refused with 400 and nothing is stored, so the -2.5 from the call before stays.
        Assert.IsType<BadRequestResult>(controller.UpdateTimeOffset(new MirrorSyncSettingsController.TimeOffsetRequest { Seconds = double.NaN }));

        Assert.Equal(-2.5, ConfigUtils.LoadConfig<MirrorSyncConfig>().TimeOffset);
    }
}
