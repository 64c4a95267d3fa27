namespace MiviDex.Common.Hotkey;

/// <summary>
/// The caster actions the caster panel knows by overlay name, and whether each may target a whole
/// team. The "Latest" pseudo overlays re-target the newest event of their kind each time they fire.
/// </summary>
public static class CasterActionCatalog
{
    public sealed record CasterActionDefinition(string OverlayName, bool AllowTeams);

    public static readonly IReadOnlySet<string> LatestPseudoOverlayNames = new HashSet<string>(StringComparer.Ordinal)
    {
        "LatestDamageRecap",
        "LatestObjectiveInfo",
        "LatestObjectiveDps",
        "LatestTeamfight",
    };

    public static readonly IReadOnlyDictionary<string, CasterActionDefinition> ByOverlayName =
        LatestPseudoOverlayNames
            .Select(name => new CasterActionDefinition(name, AllowTeams: false))
            .ToDictionary(definition => definition.OverlayName, StringComparer.Ordinal);
}
