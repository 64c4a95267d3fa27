using MiviDex.Common.Database.Model.Season;
using Microsoft.EntityFrameworkCore;

namespace MiviDex.Common.Database;

/// <summary>
/// Which champions may be drafted when: the patch ledger (the oldest patch each champion was seen
/// in) and the availability windows set by hand for a season.
/// </summary>
public class ChampionAvailabilityDatabase
{
    private readonly DatabaseController _db;

    public ChampionAvailabilityDatabase(DatabaseController db)
    {
        _db = db;
    }

    /// <summary>
    /// Reads the major and minor number of a patch or game version ("14.23", "14.23.1",
    /// "14.23.625.1234").
    /// </summary>
    public static bool TryParsePatch(string? patch, out Version version)
    {
        version = new Version();
        var parts = patch?.Split('.') ?? [];
        if (parts.Length < 2 || !int.TryParse(parts[0], out var major) || !int.TryParse(parts[1], out var minor) || major < 0 || minor < 0)
            return false;
        version = new Version(major, minor);
        return true;
    }

    /// <summary>The oldest first-seen patch of the entries, or null when none is readable.</summary>
    public static Version? GetOldestObservedPatch(IEnumerable<ChampionPatchLedgerEntry> entries) =>
        entries.Select(e => TryParsePatch(e.FirstSeenPatch, out var v) ? v : null).OfType<Version>().Min();

    public Task<Dictionary<int, ChampionPatchLedgerEntry>> GetLedgerAsync() =>
        _db.RunAsync(db => db.ChampionPatchLedger.AsNoTracking().ToDictionaryAsync(e => e.ChampionId));

    /// <summary>
    /// Notes that the champions exist on the patch: a champion not seen before, or only on a
    /// later patch, gets this patch as its first-seen patch. Gives how many entries changed.
    /// </summary>
    public Task<int> RecordSeenAsync(IEnumerable<(int ChampionId, string Alias)> champions, string patch) => _db.RunAsync(async db =>
    {
        if (!TryParsePatch(patch, out var version))
            return 0;
        var ledger = await db.ChampionPatchLedger.ToDictionaryAsync(e => e.ChampionId);
        var changed = 0;
        foreach (var (championId, alias) in champions)
        {
            if (!ledger.TryGetValue(championId, out var entry))
            {
                entry = new ChampionPatchLedgerEntry { ChampionId = championId, Alias = alias, FirstSeenPatch = patch };
                db.ChampionPatchLedger.Add(entry);
                ledger[championId] = entry;
                changed++;
            }
            else if (!TryParsePatch(entry.FirstSeenPatch, out var seen) || version < seen)
            {
                entry.FirstSeenPatch = patch;
                entry.Alias = alias;
                changed++;
            }
        }
        await db.SaveChangesAsync();
        return changed;
    });

    internal static async Task<Dictionary<int, List<ChampionAvailabilityWindow>>> GetWindowsAsync(MainDbContext db, uint seasonId) =>
        (await db.ChampionAvailabilityWindows.AsNoTracking().Where(w => w.SeasonId == seasonId).OrderBy(w => w.WindowId).ToListAsync())
        .GroupBy(w => w.ChampionId).ToDictionary(g => g.Key, g => g.ToList());

    /// <summary>
    /// Replaces the champion's windows in the season with the given ones (set by hand) and gives
    /// them as stored.
    /// </summary>
    public Task<List<ChampionAvailabilityWindow>> SetWindowsAsync(uint seasonId, int championId, List<ChampionAvailabilityWindow> windows) => _db.RunAsync(async db =>
    {
        await db.ChampionAvailabilityWindows.Where(w => w.SeasonId == seasonId && w.ChampionId == championId).ExecuteDeleteAsync();
        var rows = windows.Select(w => new ChampionAvailabilityWindow
        {
            SeasonId = seasonId,
            ChampionId = championId,
            FromPatch = w.FromPatch,
            ToPatch = w.ToPatch,
            Source = AvailabilitySource.manual,
        }).ToList();
        db.ChampionAvailabilityWindows.AddRange(rows);
        await db.SaveChangesAsync();
        return rows;
    });

    public Task ClearWindowsAsync(uint seasonId, int championId) =>
        _db.RunAsync(db => db.ChampionAvailabilityWindows.Where(w => w.SeasonId == seasonId && w.ChampionId == championId).ExecuteDeleteAsync());
}
