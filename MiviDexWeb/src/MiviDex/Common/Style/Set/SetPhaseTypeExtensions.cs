using MiviDex.Common.Style.Attributes;

namespace MiviDex.Common.Style.Set;

public static class SetPhaseTypeExtensions
{
    /// <summary>
    /// The phase's folder name ("pregame", "ingame", "postgame"), the same as the OutDir of its
    /// style variants.
    /// </summary>
    public static string ToFriendlyString(this SetPhaseType phase) => phase switch
    {
        SetPhaseType.PreGame => StyleOutDir.Pregame,
        SetPhaseType.InGame => StyleOutDir.Ingame,
        SetPhaseType.PostGame => StyleOutDir.Postgame,
        _ => throw new ArgumentOutOfRangeException(nameof(phase), phase, null)
    };

    /// <summary>
    /// Parses the short ("pre", "in", "post") and full ("pregame", "ingame", "postgame") phase
    /// names, ignoring case.
    /// </summary>
    public static bool TryFromFriendlyString(string? value, out SetPhaseType phase)
    {
        switch (value?.Trim().ToLowerInvariant())
        {
            case "pre":
            case StyleOutDir.Pregame:
                phase = SetPhaseType.PreGame;
                return true;
            case "in":
            case StyleOutDir.Ingame:
                phase = SetPhaseType.InGame;
                return true;
            case "post":
            case StyleOutDir.Postgame:
                phase = SetPhaseType.PostGame;
                return true;
            default:
                phase = default;
                return false;
        }
    }
}
