using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Data;
using MiviDex.GameLib.Ingame.State.Data;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// One player of a game as the overlays show it: the in-game name split into name and tag, the
/// roster names when known, the team, the champion and whether the champion is alive.
/// </summary>
public class TabPlayer
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string PlayerName { get; set; } = string.Empty;
    public string PlayerHashtag { get; set; } = string.Empty;
    public string GivenName { get; set; } = string.Empty;
    public string FamilyName { get; set; } = string.Empty;
    public uint NetworkId { get; set; }
    public byte Team { get; set; }
    public string Champion { get; set; } = string.Empty;
    public bool IsAlive { get; set; }

    // What the game state API (/api/game/state) adds for the tab overlays.
    public SimpleChampionData? ChampionAssets { get; set; }
    public List<IngameAbilityInfo> Abilities { get; set; } = new();
    public List<PerkInfo> Perks { get; set; } = new();
    public IngameHealthData? Health { get; set; }
    public IngameResourceData? Resource { get; set; }
    public ChampionStacksData? StacksData { get; set; }
    public bool HasBaron { get; set; }
    public bool HasElder { get; set; }
    public byte Level { get; set; }
    public IngameExperienceData? Experience { get; set; }

    /// <summary>Game time at which a dead player respawns; 0 while alive.</summary>
    public float RespawnAt { get; set; }
}
