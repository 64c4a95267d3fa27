namespace MiviDex.Web.Api.Dto;

/// <summary>
/// The gateway's "subscription-status" answer: the plan in force and the features it grants.
/// </summary>
public class SubscriptionStatusResponse
{
    public string? Status { get; set; }
    public string? PlanId { get; set; }
    public DateTime? EndDate { get; set; }
    public string? EffectivePlan { get; set; }
    public string[]? Features { get; set; }
}
