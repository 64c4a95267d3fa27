using System.Text.Json.Serialization;

namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// Where a champion's availability in a season comes from: nothing known, the patch ledger
/// (the patch the champion was first seen in), or windows set by hand.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<AvailabilitySource>))]
public enum AvailabilitySource
{
    unknown,
    ledger,
    manual,
}
