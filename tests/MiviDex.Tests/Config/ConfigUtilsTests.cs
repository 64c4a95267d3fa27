using System.Text.Json.Nodes;
using MiviDex.Common;
using MiviDex.Common.Config;
using MiviDex.Web.Config;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Tests.Config;

public class ConfigUtilsTests
{
    [Fact]
    public void Saved_config_is_served_by_the_registered_singleton()
    {
        var config = new AppConfig { Port = 61234, ReleaseChannel = "beta", LastSkippedVersion = new StringVersion(2, 3, 4) };
        // Written to the file that RegisterAllConfigs loads from.
        ConfigUtils.SaveConfig(config);

        var services = new ServiceCollection();
        ConfigUtils.RegisterAllConfigs(services);
        using var provider = services.BuildServiceProvider();
        var loaded = provider.GetRequiredService<AppConfig>();

        Assert.Equal(61234, loaded.Port);
        Assert.Equal("beta", loaded.ReleaseChannel);
        Assert.Equal(new StringVersion(2, 3, 4), loaded.LastSkippedVersion);
        // FileVersion is not set on the object above, yet it loads as 1.7.
        Assert.Equal(new Version(1, 7), loaded.FileVersion);
        // Registered as a singleton: the same instance is returned on every resolve.
        Assert.Same(loaded, provider.GetRequiredService<AppConfig>());
    }

    [Fact]
    public void Compressed_config_round_trips()
    {
        var config = new StyleMigrationConfig { PropagatedVariants = { "a.json", "b.json" } };
        ConfigUtils.SaveConfig(config);

        // This config is stored compressed under a ".deflate" path.
        Assert.EndsWith(".deflate", ConfigUtils.GetFilePath<StyleMigrationConfig>());
        var loaded = ConfigUtils.LoadConfig<StyleMigrationConfig>();
        Assert.Equal(config.PropagatedVariants, loaded.PropagatedVariants);
        // Its file version is 1.0, independent of AppConfig's 1.7.
        Assert.Equal(new Version(1, 0), loaded.FileVersion);
    }

    [Fact]
    public void Older_app_config_gets_the_resets_of_its_later_versions()
    {
        var path = ConfigUtils.GetFilePath<AppConfig>();
        // The config directory may not exist before anything has been saved.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, """
            {
              "fileVersion": "1.3",
              "port": 1234,
              "alwaysRunAsAdmin": true,
              "sceneSystemEnabled": false,
              "releaseChannel": "beta",
              "dismissedAdvisories": ["adv-1"],
              "advisoryFeedUrl": "http://localhost/feed.json"
            }
            """);

        // The file is at 1.3, so only the resets of 1.4 and later apply on this load.
        var loaded = ConfigUtils.LoadConfig<AppConfig>();

        // 1.1 and 1.2 resets don't apply to a 1.3 file; the 1.4, 1.5 and 1.6 ones do.
        Assert.Equal(1234, loaded.Port);
        // Values that no later reset touches keep what the file held.
        Assert.True(loaded.AlwaysRunAsAdmin);
        Assert.True(loaded.SceneSystemEnabled);
        Assert.Equal("stable", loaded.ReleaseChannel);
        Assert.Empty(loaded.DismissedAdvisories);
        Assert.Equal("", loaded.AdvisoryFeedUrl);
        Assert.Equal(new Version(1, 7), loaded.FileVersion);

        // The upgraded file is written back, so the resets are not repeated on the next start.
        var onDisk = JsonNode.Parse(File.ReadAllText(path))!;
        // The file is rewritten as 1.7 during the load itself.
        Assert.Equal("1.7", (string?)onDisk["fileVersion"]);
        // A change saved after the upgrade survives the next load, showing the resets are not
        // applied again to a 1.7 file.
        loaded.DismissedAdvisories = ["adv-2"];
        ConfigUtils.SaveConfig(loaded);
        Assert.Equal(["adv-2"], ConfigUtils.LoadConfig<AppConfig>().DismissedAdvisories);
    }
}
