using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// One row of the ChampionAvailabilityWindows table: a range of patches (both ends included; a
/// missing end is open) in which a champion may be drafted in a season. A champion with windows
/// is unavailable on every patch outside them.
/// </summary>
public class ChampionAvailabilityWindow
{
    [Key]
    [JsonIgnore]
    public uint WindowId { get; set; }

    [JsonIgnore]
    public uint SeasonId { get; set; }

    [JsonIgnore]
    public int ChampionId { get; set; }

    public string? FromPatch { get; set; }

    public string? ToPatch { get; set; }

    public AvailabilitySource Source { get; set; } = AvailabilitySource.manual;

    /// <summary>Whether a game on the patch falls in this window; an unreadable patch does not.</summary>
    public bool Contains(string? patch)
    {
        if (!ChampionAvailabilityDatabase.TryParsePatch(patch, out var version))
            return false;
        if (ChampionAvailabilityDatabase.TryParsePatch(FromPatch, out var from) && version < from)
            return false;
        if (ChampionAvailabilityDatabase.TryParsePatch(ToPatch, out var to) && version > to)
            return false;
        return true;
    }
}
