namespace MiviDex.Common.Database.Model.Match;

public static class MatchupTypeExtensions
{
    /// <summary>
    /// The series length for a game count (1, 2, 3, 5 or 7); any other count throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static BestOfType FromInt(int bestOf) =>
        Enum.IsDefined(typeof(BestOfType), bestOf)
            ? (BestOfType)bestOf
            : throw new ArgumentOutOfRangeException(nameof(bestOf), bestOf, "Not a series length");
}
