using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Dispatched in order on each connection.
/// </summary>
[FlatBuffersRpc("subscription")]
[RpcDispatch(RpcDispatch.Sequential)]
public interface ISubscriptionRpc
{
    Task<SubscriptionStatusDto> GetStatus();
    Task<PricingCatalogDto> GetPricing(string currency);
    /// <summary>
    /// The referral code is optional and defaults to null.
    /// </summary>
    Task<CheckoutResultDto> CreateCheckout(string plan, string interval, string? referralCode = null);
    Task<PortalResultDto> GetPortalUrl();
}
