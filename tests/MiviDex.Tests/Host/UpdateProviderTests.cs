using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common;
using MiviDex.Host.Abstractions;
using MiviDex.Host.Services;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using Velopack;
using Velopack.Locators;

namespace MiviDex.Tests.Host;

public class UpdateProviderTests
{
    // The user's update window: records what it was asked to show.
    private sealed class UserWindow : IUpdateUIProvider
    {
        public List<(UpdateInfo Info, IReadOnlyList<UpdateReleaseNote> Notes)> Shown { get; } = new();

        public Task ShowUpdateWindowAsync(UpdateManager manager, UpdateInfo info, IReadOnlyList<UpdateReleaseNote> releaseNotes,
            CancellationToken ct)
        {
            Shown.Add((info, releaseNotes));
            return Task.CompletedTask;
        }

        public void UpdateProgress(int percent) { }
        public Task HideUpdateWindowAsync(CancellationToken ct) => Task.CompletedTask;
    }

    private static void InstallAs(string version, string packagesDir) =>
        VelopackApp.Build().SetLocator(new TestVelopackLocator("MiviDex", version, packagesDir, null)).Run();

    [Fact]
    public async Task CheckAgainstTheFeedOffersTheNewerReleaseAndNothingWhenCurrent()
    {
        // The releases feed of the channel, with one full release 1.3.0, on a loopback server.
        const string feed = """
            {"Assets":[{"PackageId":"MiviDex","Version":"1.3.0","Type":"Full","FileName":"MiviDex-1.3.0-full.nupkg",
            "SHA1":"0000000000000000000000000000000000000000","Size":1024,"NotesHTML":"<p>Faster overlays</p>"}]}
            """;
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        await using var server = builder.Build();
        server.MapGet("/{manifest}", (string manifest) => manifest.StartsWith("releases.") ? Results.Text(feed, "application/json") : Results.NotFound());
        await server.StartAsync();
        var packagesDir = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable(UpdateChannelResolver.FeedUrlEnvironmentVariable, server.Urls.First());
        var window = new UserWindow();
        var appConfig = new AppConfig();
        var provider = new UpdateProvider(NullLogger<UpdateProvider>.Instance, appConfig, new UpdateFeedDescriptor("mividex-updates"), window);
        try
        {
            InstallAs("1.2.0", packagesDir);
            Assert.True(await provider.UpdateLeagueBroadcast());
            var (info, notes) = Assert.Single(window.Shown);
            Assert.Equal("1.3.0", info.TargetFullRelease.Version.ToString());
            Assert.Equal(new UpdateReleaseNote("1.3.0", "<p>Faster overlays</p>"), Assert.Single(notes));

            // The startup check leaves out a version the user skipped.
            appConfig.LastSkippedVersion = new StringVersion(1, 3, 0);
            Assert.False(await provider.UpdateLeagueBroadcast(skipSkippedVersion: true));

            InstallAs("1.3.0", packagesDir);
            Assert.False(await provider.UpdateLeagueBroadcast());
            Assert.Single(window.Shown);
        }
        finally
        {
            // Back to the program's own locator: this test run is no installed app.
            VelopackApp.Build().SetLocator(VelopackLocator.CreateDefaultForPlatform(null!, null!)).Run();
            Environment.SetEnvironmentVariable(UpdateChannelResolver.FeedUrlEnvironmentVariable, null);
        }
    }

    [Fact]
    public void The_bucket_feed_is_fetched_over_https()
    {
        Assert.Equal("https://mividex-updates.s3.eu-central-1.amazonaws.com/releases.win.json",
            UpdateChannelResolver.ResolveManifestUrl("mividex-updates", UpdateChannelResolver.StableChannel));
    }
}
