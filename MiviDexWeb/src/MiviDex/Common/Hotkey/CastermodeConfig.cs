using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Dtos;
using NordeTecIPC.LeagueBroadcast.Commands;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// Caster mode: the in-game overlay buttons and post-game buttons a caster fires (by hotkey, from the
/// caster panel or from a remote caster), the pages they sit on, and what remote casters may see.
/// </summary>
[ConfigFile(FileName = "Castermode")]
[ConfigFileVersion("1.0")]
public class CastermodeConfig : ConfigFile
{
    public override void UpdateFileVersion(Version previous)
    {
    }

    public List<OverlayButtonConfig> IngameOverlayConfigs { get; set; } = [];
    public List<PostgameButtonConfig> PostgameOverlayConfigs { get; set; } = [];
    public List<CasterPageConfig> IngamePages { get; set; } = [];
    public List<CasterPageConfig> PostgamePages { get; set; } = [];

    /// <summary>
    /// What remote casters without a profile key see; null until first set.
    /// </summary>
    public RemoteCasterVisibility? RemoteVisibility { get; set; }

    /// <summary>
    /// Remote caster access profiles, each with its own key and visibility.
    /// </summary>
    public List<CasterAccessProfile>? RemoteProfiles { get; set; }

    /// <summary>
    /// The in-game buttons by their id (the first of a duplicated id wins).
    /// </summary>
    [JsonIgnore]
    public IReadOnlyDictionary<string, OverlayButtonConfig> IngameOverlayConfigsById
    {
        get
        {
            var byId = new Dictionary<string, OverlayButtonConfig>(StringComparer.Ordinal);
            foreach (var button in IngameOverlayConfigs)
            {
                byId.TryAdd(button.Id, button);
            }
            return byId;
        }
    }

    /// <summary>
    /// The post-game buttons by their id (the first of a duplicated id wins).
    /// </summary>
    [JsonIgnore]
    public IReadOnlyDictionary<int, PostgameButtonConfig> PostgameOverlayConfigsById
    {
        get
        {
            var byId = new Dictionary<int, PostgameButtonConfig>();
            foreach (var button in PostgameOverlayConfigs)
            {
                byId.TryAdd(button.Id, button);
            }
            return byId;
        }
    }

    public CasterModeConfigDto GetConfig() => new()
    {
        IngameOverlayConfigs = IngameOverlayConfigs.ToList(),
        PostgameOverlayConfigs = PostgameOverlayConfigs.ToList(),
        IngamePages = IngamePages.ToList(),
        PostgamePages = PostgamePages.ToList(),
    };

    /// <summary>
    /// Replaces the buttons and pages with the given ones and saves the file.
    /// </summary>
    public void UpdateCasterModeConfig(CasterModeConfigDto config)
    {
        IngameOverlayConfigs = config.IngameOverlayConfigs ?? [];
        PostgameOverlayConfigs = config.PostgameOverlayConfigs ?? [];
        IngamePages = config.IngamePages ?? [];
        PostgamePages = config.PostgamePages ?? [];
        ConfigUtils.SaveConfig(this);
    }

    public void SetRemoteVisibility(RemoteCasterVisibility visibility)
    {
        RemoteVisibility = visibility;
        ConfigUtils.SaveConfig(this);
    }

    public void SetRemoteProfiles(List<CasterAccessProfile> profiles)
    {
        RemoteProfiles = profiles;
        ConfigUtils.SaveConfig(this);
    }

    /// <summary>
    /// The visibility of the profile holding the access key; without a matching profile, the
    /// general remote visibility (or the defaults when none is saved).
    /// </summary>
    public RemoteCasterVisibility ResolveRemoteVisibility(string? accessKey)
    {
        var profile = string.IsNullOrEmpty(accessKey)
            ? null
            : RemoteProfiles?.FirstOrDefault(p => string.Equals(p.AccessKey, accessKey, StringComparison.Ordinal));
        if (profile is null)
        {
            return RemoteVisibility ?? new RemoteCasterVisibility();
        }

        return new RemoteCasterVisibility
        {
            ShowRoster = profile.ShowRoster,
            ShowEventFeed = profile.ShowEventFeed,
            ShowTeamfightTools = profile.ShowTeamfightTools,
            ShowPostgame = profile.ShowPostgame,
        };
    }

    /// <summary>
    /// An in-game button: shows an overlay (with its time period and player or team targeting), or,
    /// with ActionType "page-switch", switches to TargetPageId.
    /// </summary>
    public record OverlayButtonConfig
    {
        public string Id { get; init; } = "";
        public string Name { get; init; } = "";
        public string Label { get; init; } = "";
        public string OverlayName { get; init; } = "";
        public string BackgroundColor { get; init; } = "";
        public string ActionType { get; init; } = "";
        public string PageId { get; init; } = "";
        public string? TargetPageId { get; init; }
        public int Position { get; init; }
        public bool HasSettings { get; init; }
        public bool AllowTimePeriod { get; init; }
        public int TimePeriod { get; init; }
        public bool AllowSinglePlayers { get; init; }
        public Team? Team { get; init; }
        public List<PlayerHotkeyDto>? Players { get; init; }
        public HotkeyBinding? Hotkey { get; init; }
    }

    /// <summary>
    /// A post-game button: shows the post-game view ComponentName for a team or a player
    /// (PlayerPosition 0..9), when the license holds MinFeature.
    /// </summary>
    public record PostgameButtonConfig
    {
        public int Id { get; init; }
        public string Name { get; init; } = "";
        public string ComponentName { get; init; } = "";
        public string BackgroundColor { get; init; } = "";
        public string PageId { get; init; } = "";
        public int Position { get; init; }
        public bool AllowTeams { get; init; }
        public bool AllowPlayers { get; init; }
        public bool AllowStats { get; init; }
        public bool RequiresCompletedGame { get; init; }
        public Feature? MinFeature { get; init; }
        public Team Team { get; init; }
        public byte PlayerPosition { get; init; }
        public HotkeyBinding? Hotkey { get; init; }
    }

    public class CasterPageConfig
    {
        public string PageId { get; set; } = "";
        public string Name { get; set; } = "";
        public int Order { get; set; }
        public bool VisibleToRemote { get; set; } = true;
    }

    public class RemoteCasterVisibility
    {
        public bool ShowRoster { get; set; } = true;
        public bool ShowEventFeed { get; set; } = true;
        public bool ShowTeamfightTools { get; set; } = true;
        public bool ShowPostgame { get; set; } = true;
    }

    public class CasterAccessProfile
    {
        public string ProfileId { get; set; } = "";
        public string Name { get; set; } = "";
        public string AccessKey { get; set; } = "";
        public bool ShowRoster { get; set; } = true;
        public bool ShowEventFeed { get; set; } = true;
        public bool ShowTeamfightTools { get; set; } = true;
        public bool ShowPostgame { get; set; } = true;
    }
}
