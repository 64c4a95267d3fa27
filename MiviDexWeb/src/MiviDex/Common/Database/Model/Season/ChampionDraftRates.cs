namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// How often a champion was drafted in a season: the finished games it could be drafted in, and
/// in how many of them it was picked or banned.
/// </summary>
public record ChampionDraftRates(int EligibleGames, int PickCount, int BanCount);
