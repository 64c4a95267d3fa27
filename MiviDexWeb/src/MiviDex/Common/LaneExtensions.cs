namespace MiviDex.Common;

public static class LaneExtensions
{
    /// <summary>
    /// Parses the lane names used in routes ("top", "jungle", "mid", "adc", "support"),
    /// ignoring case.
    /// </summary>
    public static bool TryFromString(string? value, out Lane lane)
    {
        switch (value?.Trim().ToLowerInvariant())
        {
            case "top":
                lane = Lane.Top;
                return true;
            case "jungle":
                lane = Lane.Jungle;
                return true;
            case "mid":
                lane = Lane.Mid;
                return true;
            case "adc":
                lane = Lane.Adc;
                return true;
            case "support":
                lane = Lane.Support;
                return true;
            default:
                lane = default;
                return false;
        }
    }
}
