namespace MiviDex.Common.Database.Model.Match;

/// <summary>
/// Draft rules of a series. Under the fearless rules, champions picked in earlier games of the
/// series are banned for the later ones; ChampSelectOnly runs the draft without a game.
/// </summary>
public enum MatchRuleSet
{
    Standard = 0,
    PartialFearless = 1,
    Fearless = 2,
    ChampSelectOnly = 3,
}
