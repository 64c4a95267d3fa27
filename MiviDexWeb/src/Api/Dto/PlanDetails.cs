namespace MiviDex.Web.Api.Dto;

/// <summary>
/// The gateway's "subscription-status/details" answer. Plan, PlanName and Tier may each carry the
/// plan as a name or a numeric id; ApiGatewayService collapses them into Plan.
/// </summary>
public class PlanDetails
{
    public string? Plan { get; set; }
    public string? PlanName { get; set; }
    public string? Tier { get; set; }
    public string? Status { get; set; }
    public string? Cost { get; set; }
    public string? Currency { get; set; }
    public DateTime? NextBillingDate { get; set; }
    public string[]? Features { get; set; }
    public BillingCycle? BillingCycle { get; set; }
    public ScheduledChange? ScheduledChange { get; set; }
}
