/*
 * Models a billing period as an interval unit and a count, serialized with System.Text.Json.
 */
using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto;

public record BillingCycle
{
    /// <summary>
    /// Serialized by member name, so renaming an enum member changes the JSON value.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [JsonPropertyName("interval")]
    public Interval CycleInterval { get; set; }

    [JsonPropertyName("frequency")]
    public int Frequency { get; set; }

    public enum Interval
    {
        day,
        week,
        month,
        year
    }
}
