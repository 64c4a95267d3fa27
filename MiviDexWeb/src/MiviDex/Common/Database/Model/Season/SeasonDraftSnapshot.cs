using MiviDex.Common.Database.Model.Game;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// The drafts of a season's finished games with the champions' availability: which champions
/// were drafted, how often, and in which games a champion was drafted outside its availability.
/// </summary>
public class SeasonDraftSnapshot
{
    private readonly ILookup<int, PreGameEvent> _eventsByChampion;

    public SeasonDraftSnapshot(List<GameData> completedGames, List<PreGameEvent> draftEvents, SeasonAvailability availability)
    {
        CompletedGames = completedGames;
        Availability = availability;
        _eventsByChampion = draftEvents.Where(e => e.HeroId != 0).ToLookup(e => e.HeroId);
        Patches = completedGames.Select(g => g.Patch).OfType<string>().Distinct()
            .OrderBy(p => ChampionAvailabilityDatabase.TryParsePatch(p, out var v) ? v : new Version()).ToList();
    }

    public IReadOnlyList<GameData> CompletedGames { get; }

    public SeasonAvailability Availability { get; }

    /// <summary>The patches the finished games were played on, oldest first.</summary>
    public IReadOnlyList<string> Patches { get; }

    /// <summary>Every champion drafted (picked or banned) in the finished games.</summary>
    public IEnumerable<int> ChampionIds => _eventsByChampion.Select(g => g.Key);

    public ChampionDraftRates RatesFor(int championId)
    {
        var events = _eventsByChampion[championId].ToList();
        return new ChampionDraftRates(
            CompletedGames.Count(g => Availability.IsAvailable(championId, g.Patch)),
            events.Where(e => e.EventType == HostedPickBanAction.LockIn).Select(e => e.GameId).Distinct().Count(),
            events.Where(e => e.EventType == HostedPickBanAction.Ban).Select(e => e.GameId).Distinct().Count());
    }

    /// <summary>The games in which the champion was drafted on a patch it was not available on.</summary>
    public IReadOnlyList<uint> ConflictingGameIds(int championId)
    {
        var games = CompletedGames.ToDictionary(g => g.GameId);
        return _eventsByChampion[championId].Select(e => e.GameId).Distinct()
            .Where(id => games.TryGetValue(id, out var game) && !Availability.IsAvailable(championId, game.Patch))
            .ToList();
    }
}
