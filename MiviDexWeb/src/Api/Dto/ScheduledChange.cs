namespace MiviDex.Web.Api.Dto;

/// <summary>
/// A plan change that takes effect later, such as a cancellation at the end of the period.
/// </summary>
public class ScheduledChange
{
    public string? Action { get; set; }
    public DateTime? EffectiveAt { get; set; }
}
