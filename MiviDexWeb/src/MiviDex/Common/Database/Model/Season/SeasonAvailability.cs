namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// The availability windows of a season's champions; a champion without windows is available on
/// every patch.
/// </summary>
public class SeasonAvailability
{
    private readonly Dictionary<int, List<ChampionAvailabilityWindow>> _windows;

    public SeasonAvailability(Dictionary<int, List<ChampionAvailabilityWindow>> windows)
    {
        _windows = windows;
    }

    public IEnumerable<int> RestrictedChampionIds => _windows.Keys;

    public IReadOnlyList<ChampionAvailabilityWindow> WindowsFor(int championId) =>
        _windows.TryGetValue(championId, out var windows) ? windows : [];

    public bool IsAvailable(int championId, string? patch) =>
        !_windows.TryGetValue(championId, out var windows) || windows.Any(w => w.Contains(patch));
}
