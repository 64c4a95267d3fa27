using System;
using MiviDex.Common.Config;

namespace MiviDex.Web.Config;

/// <summary>
/// Upgrades from older file versions need no changes, because every property has a default.
/// </summary>
[ConfigFile(FileName = "CommunityDragon")]
[ConfigFileVersion("1.2")]
public class CommunityDragonConfig : ConfigFile
{
    public override void UpdateFileVersion(Version previous)
    {
    }

    public string CommunityDragonRawUrl { get; set; } = "https://raw.communitydragon.org";
    public string Locale { get; set; } = "en_US";
    public string Region { get; set; } = "global";
    /// <summary>
    /// Number of days old patch data is kept. The default is two weeks.
    /// </summary>
    public int PatchRetentionDays { get; set; } = 14;
    public string FallbackRealm { get; set; } = "EUW1";
    /// <summary>
    /// Where a realm's current game version is read ({0} is the realm, lower case); the answer is
    /// JSON with the version in "v".
    /// </summary>
    public string RealmVersionUrl { get; set; } = "https://ddragon.leagueoflegends.com/realms/{0}.json";
}
