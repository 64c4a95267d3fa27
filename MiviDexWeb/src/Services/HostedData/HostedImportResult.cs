/*
 * Holds per-kind counts of imported teams, members, seasons, standings, matches, games, draft
 * events and post-game units, plus uploaded assets and warning messages, all starting at zero.
 */
namespace MiviDex.Web.Services.HostedData;

public sealed class HostedImportResult
{
    public int Teams { get; set; }

    public int Members { get; set; }

    public int Seasons { get; set; }

    public int TeamSeasonScores { get; set; }

    public int Matches { get; set; }

    public int Games { get; set; }

    public int DraftEvents { get; set; }

    public int PostGameUnits { get; set; }

    public int AssetsUploaded { get; set; }

    public List<string> Warnings { get; } = [];
}
