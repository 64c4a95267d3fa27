namespace MiviDex.Common.Utils.Collection;

public static class EnumerableExtensions
{
    /// <summary>
    /// The items that are not null, typed as not null.
    /// </summary>
    public static IEnumerable<T> NotNull<T>(this IEnumerable<T?> source) where T : class =>
        source.Where(item => item is not null)!;
}
