using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Common;

/// <summary>
/// A major.minor.patch version (an app release or a game patch such as "14.23.1") that is kept and
/// sent as its text. Missing parts count as 0, so "14.23" equals "14.23.0".
/// </summary>
[JsonConverter(typeof(StringVersionJsonConverter))]
public sealed record StringVersion(int Major, int Minor, int Patch) : IComparable<StringVersion>
{
    public static readonly StringVersion Zero = new(0, 0, 0);

    public static bool TryParse([NotNullWhen(true)] string? text, [NotNullWhen(true)] out StringVersion? version)
    {
        version = null;
        if (string.IsNullOrWhiteSpace(text))
            return false;
        // Missing parts stay 0, so "14.23" gives 14.23.0. More than three parts fail.
        var parts = text.Trim().Split('.');
        if (parts.Length > 3)
            return false;
        var numbers = new int[3];
        for (var i = 0; i < parts.Length; i++)
        {
            // NumberStyles.None rejects signs, inner spaces, empty parts and values beyond int, so
            // "14..1", "-1" and "14. 2" all fail.
            if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]))
                return false;
        }
        version = new StringVersion(numbers[0], numbers[1], numbers[2]);
        return true;
    }

    public int CompareTo(StringVersion? other)
    {
        // Any instance sorts after null.
        if (other is null)
            return 1;
        if (Major != other.Major)
            return Major.CompareTo(other.Major);
        return Minor != other.Minor ? Minor.CompareTo(other.Minor) : Patch.CompareTo(other.Patch);
    }

    public static bool operator <(StringVersion a, StringVersion b) => a.CompareTo(b) < 0;
    public static bool operator >(StringVersion a, StringVersion b) => a.CompareTo(b) > 0;
    public static bool operator <=(StringVersion a, StringVersion b) => a.CompareTo(b) <= 0;
    public static bool operator >=(StringVersion a, StringVersion b) => a.CompareTo(b) >= 0;

    /// <summary>
    /// Always prints three parts, so "14.23" parses and prints back as "14.23.0".
    /// </summary>
    public override string ToString() => $"{Major}.{Minor}.{Patch}";
}
