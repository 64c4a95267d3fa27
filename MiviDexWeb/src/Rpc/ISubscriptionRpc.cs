/*
 * Declares the subscription channel contract for plan status, pricing in a given currency,
 * checkout creation and a portal URL, with dispatch marked per tenant.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

[FlatBuffersRpc("subscription")]
[RpcDispatch(RpcDispatch.PerTenant)]
public interface ISubscriptionRpc
{
    Task<SubscriptionStatusDto> GetStatus();
    Task<PricingCatalogDto> GetPricing(string currency);
    Task<CheckoutResultDto> CreateCheckout(string plan, string interval, string? referralCode = null);
    Task<PortalResultDto> GetPortalUrl();
}
