using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MiviDex.Common;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Data;
using MiviDex.Web.Config;
using MiviDex.Web.Controllers;

namespace MiviDex.Tests.Assets;

/// <summary>
/// The asset cache jobs of CommunityDragonManagerV2 and /api/cache, with the game data served by a
/// small server on this machine that the Community Dragon settings point at.
/// </summary>
public sealed class AssetCacheTests : IAsyncLifetime
{
    /// <summary>
    /// The realm answers 14.23.1, but the game data is served under the first two parts only,
    /// 14.23.
    /// </summary>
    private const string DataPath = "/14.23/plugins/rcp-be-lol-game-data/global/default/v1";

    private WebApplication _dataServer = null!;
    private WebApplication _app = null!;
    private HttpClient _client = null!;
    private CommunityDragonManagerV2 _manager = null!;
    /// <summary>
    /// xUnit makes a new instance per test, so these fields start at their defaults in each test,
    /// but the files cached under HostedDataPath stay from one test to the next.
    /// </summary>
    private bool _serveAnnieIcon = true;
    private const string _noSpells = """{"spells":[]}""";
    private string _summonerSpells = "[]";
    private string _perks = "[]";
    private string _annieSpells = _noSpells;

    public async Task InitializeAsync()
    {
        var data = WebApplication.CreateSlimBuilder();
        // Port 0 lets the system pick a free port; the address actually bound is read back after
        // StartAsync.
        data.WebHost.UseUrls("http://127.0.0.1:0");
        data.Logging.ClearProviders();
        _dataServer = data.Build();
        _dataServer.MapGet("/realms/euw1.json", () => Results.Json(new { v = "14.23.1" }));
        // The id -1 "None" entry must not become a champion (see the assertion on
        // champions["None"]).
        _dataServer.MapGet(DataPath + "/champion-summary.json", () => Results.Content(
            """[{"id":-1,"name":"None","alias":"None"},{"id":103,"name":"Ahri","alias":"Ahri"},{"id":1,"name":"Annie","alias":"Annie"}]""",
            "application/json"));
        // The last byte is the champion id, so each icon's content differs; Annie's icon can be
        // withheld to fail one asset.
        _dataServer.MapGet(DataPath + "/champion-icons/{id}.png", (int id) =>
            id == 1 && !_serveAnnieIcon ? Results.NotFound() : Results.Bytes([137, 80, 78, 71, (byte)id], "image/png"));
        _dataServer.MapGet(DataPath + "/summoner-spells.json", () => Results.Content(_summonerSpells, "application/json"));
        _dataServer.MapGet(DataPath + "/perks.json", () => Results.Content(_perks, "application/json"));
        _dataServer.MapGet(DataPath + "/champions/{id}.json", (int id) => Results.Content(id == 1 ? _annieSpells : _noSpells, "application/json"));
        // Community Dragon serves its files lower case only.
        _dataServer.MapGet("/14.23/plugins/rcp-be-lol-game-data/global/default/{**path}", (string path) =>
            path == path.ToLowerInvariant() ? Results.Bytes([137, 80, 78, 71], "image/png") : Results.NotFound());
        await _dataServer.StartAsync();
        var address = _dataServer.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddControllers().AddApplicationPart(typeof(AssetCacheController).Assembly);
        builder.Services.AddHttpClient();
        builder.Services.AddSingleton(new CommunityDragonConfig
        {
            CommunityDragonRawUrl = address,
            RealmVersionUrl = address + "/realms/{0}.json"
        });
        builder.Services.AddSingleton<CommunityDragonManagerV2>();
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
        _manager = _app.Services.GetRequiredService<CommunityDragonManagerV2>();
    }

    public async Task DisposeAsync()
    {
        await _app.DisposeAsync();
        await _dataServer.DisposeAsync();
    }

    [Fact]
    public async Task Realm_patch_is_cached_and_served_by_version()
    {
        var snapshots = new List<CacheJobSnapshot>();
        _manager.JobSnapshotChanged += (_, s) => snapshots.Add(s);

        Assert.True(await _manager.EnsurePatchCachedAsync("EUW1", CacheJobTrigger.Manual));

        var last = snapshots[^1];
        Assert.Equal(CacheJobState.Completed, last.State);
        Assert.Equal(CacheReadiness.Ready, last.Readiness);
        // Two assets are the icons of Ahri and Annie, since spells, perks and Annie's abilities
        // are empty by default.
        Assert.Equal(2, last.CompletedAssets);
        // Every snapshot carries a Sequence, and they must arrive in increasing order.
        Assert.Equal(snapshots.Select(s => s.Sequence).Order(), snapshots.Select(s => s.Sequence));

        Assert.Equal(["14.23"], JsonNode.Parse(await _client.GetStringAsync("/api/cache/version"))!.AsArray().Select(n => n!.GetValue<string>()));
        var champions = JsonNode.Parse(await _client.GetStringAsync("/api/cache/champion/all/14.23"))!;
        Assert.Equal("Ahri", champions["Ahri"]!["name"]!.GetValue<string>());
        Assert.Null(champions["None"]);
        Assert.True(File.Exists(Path.Combine(MiviDex.Common.Config.ConfigUtils.HostedDataPath, "cdragon", "14.23", "champion-icons", "103.png")));

        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/api/cache/champion/all/13.1")).StatusCode);
        // An uncached but well-formed patch is 404, while a string that is no patch at all still
        // answers OK.
        Assert.Equal(HttpStatusCode.OK, (await _client.GetAsync("/api/cache/champion/all/latest-ish")).StatusCode);
    }

    [Fact]
    public async Task Realm_patch_answers_the_realm_version_or_not_found()
    {
        var patch = JsonNode.Parse(await _client.GetStringAsync("/api/realms/EUW1/patch"))!;
        Assert.Equal("14.23.1", patch["version"]!.GetValue<string>());
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/api/realms/XX1/patch")).StatusCode);
    }

    [Fact]
    public async Task Version_missing_a_file_is_failed_until_a_later_job_completes_it()
    {
        // The job runs for 14.23.0 and is later checked as 14.23.1; the test expects both to name
        // the 14.23 data.
        var version = new StringVersion(14, 23, 0);
        // Another test may have left 14.23 on disk, and a cached version would skip the download
        // this test needs to fail.
        await _manager.RemoveVersionAsync("14.23");
        _serveAnnieIcon = false;

        Assert.False(await _manager.EnsurePatchCachedAsync(version, CacheJobTrigger.Manual));
        Assert.Equal(CacheVersionStatus.Failed, _manager.GetVersionStatus(version));
        // The one failed asset is Annie's withheld icon.
        Assert.Equal(1, _manager.GetJobSnapshot().FailedAssets);
        await _manager.VerifyCacheAsync();
        Assert.Contains(version, _manager.GetFailedVersions());
        // A failed version is not served, even though the other files are present.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/api/cache/champion/all/14.23")).StatusCode);

        _serveAnnieIcon = true;
        Assert.True(await _manager.EnsurePatchCachedAsync(version, CacheJobTrigger.Manual));
        await _manager.VerifyCacheAsync();
        Assert.True(_manager.IsVersionVerified(new StringVersion(14, 23, 1)));
        Assert.Empty(_manager.GetFailedVersions());
    }

    [Fact]
    public async Task Cached_patch_gives_the_runes_and_spells_the_game_state_looks_up_with_their_icons()
    {
        _summonerSpells = """[{"id":7,"name":"Heal","iconPath":"/lol-game-data/assets/DATA/Spells/Icons2D/Summoner_heal.png"}]""";
        _perks = """[{"id":8005,"name":"Press the Attack","iconPath":"/lol-game-data/assets/v1/perk-images/Styles/Precision/PressTheAttack/PressTheAttack.png"}]""";
        _annieSpells = """{"spells":[{"name":"Disintegrate","abilityIconPath":"/lol-game-data/assets/ASSETS/Characters/Annie/HUD/Icons2D/Annie_Q.png"}]}""";
        await _manager.RemoveVersionAsync("14.23");

        Assert.True(await _manager.EnsurePatchCachedAsync("EUW1", CacheJobTrigger.Manual));

        // GameStateController looks them up by the game's .dds icon paths and the rune ids.
        var heal = SummonerSpellDataCache.GetSpellByIcon("14.23", "DATA/Spells/Icons2D/Summoner_Heal.dds")!;
        var perk = PerkInfoCacheV2.GetPerk(8005)!;
        var q = ChampionDataCache.GetChampionData("14.23", "Annie")!.Spells.Single(s => s.IconName.Equals("annie_q.png", StringComparison.OrdinalIgnoreCase));
        Assert.Equal(("Heal", "Press the Attack", "Disintegrate"), (heal.Name, perk.Name, q.SpellName));
        foreach (var asset in new[] { heal.LocalAsset, perk.IconAsset, q.IconAsset })
            Assert.True(File.Exists(Path.Combine(MiviDex.Common.Config.ConfigUtils.HostedDataPath, "cdragon", asset.Split("/cdragon/")[1])), asset);
        // The other tests expect the version without these files.
        await _manager.RemoveVersionAsync("14.23");
    }
}
