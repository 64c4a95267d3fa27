/*
 * Serves subscription RPC calls: current plan status, a price list per currency, checkout links
 * and billing portal links. Status is fetched from ApiGatewayService, while checkout and portal
 * sessions go through IAuthApiGateway, with checkout first ensuring the account is provisioned via
 * the login service. Pricing makes no remote call; it combines PlanCatalog descriptors with prices
 * cached in WebAppGlobals.LocalizedPrice. GetStatus, CreateCheckout and GetPortalUrl catch
 * exceptions, log them and return a result DTO describing the failure instead of throwing.
 */
using Microsoft.Extensions.Logging;
using MiviDex.Rpc;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Services;
using CommonLoginService = MiviDex.Common.Auth.Services.Login.ILoginService;

namespace MiviDex.Web.Rpc;

public class SubscriptionRpcImpl : ISubscriptionRpc
{
    private readonly ILogger<SubscriptionRpcImpl> _logger;
    private readonly ApiGatewayService _apiGateway;
    private readonly IAuthApiGateway _authApiGateway;
    private readonly CommonLoginService _loginService;

    public SubscriptionRpcImpl(ILogger<SubscriptionRpcImpl> logger, ApiGatewayService apiGateway, IAuthApiGateway authApiGateway, CommonLoginService loginService)
    {
        _logger = logger;
        _apiGateway = apiGateway;
        _authApiGateway = authApiGateway;
        _loginService = loginService;
    }

    public async Task<SubscriptionStatusDto> GetStatus()
    {
        try
        {
            var details = await _apiGateway.GetPlanDetailsAsync();
            // Dates are formatted with the "O" round-trip ISO 8601 pattern; missing features
            // become an empty list, and BillingCycle is set only when present, with Interval as
            // the enum's name.
            return new SubscriptionStatusDto
            {
                Plan = details.Plan,
                Status = details.Status,
                Cost = details.Cost,
                Currency = details.Currency,
                NextBillingDate = details.NextBillingDate?.ToString("O"),
                Features = details.Features?.ToList() ?? new List<string>(),
                BillingCycle = details.BillingCycle is { } bc
                    ? new BillingCycleDto
                    {
                        Interval = bc.CycleInterval.ToString(),
                        Frequency = bc.Frequency,
                    }
                    : null,
                ScheduledChange = details.ScheduledChange switch
                {
                    { Action: { } action } sc => new ScheduledChangeDto
                    {
                        Action = action,
                        EffectiveAt = sc.EffectiveAt?.ToString("O"),
                    },
                    _ => null,
                },
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to get subscription status");
            // Any failure gives a placeholder with Plan "Unknown" and Status "error", so callers
            // must inspect Status rather than expect an exception.
            return new SubscriptionStatusDto { Plan = "Unknown", Status = "error" };
        }
    }

    /// <summary>
    /// A null, empty or whitespace currency falls back to "USD".
    /// </summary>
    public Task<PricingCatalogDto> GetPricing(string currency)
    {
        // Normalize currency code (e.g., "usd" -> "USD", "eur" -> "EUR")
        var normalizedCurrency = string.IsNullOrWhiteSpace(currency)
            ? "USD"
            : currency.ToUpperInvariant();

        var plans = new List<PlanPricingDto>();

        // Hidden descriptors are skipped, so they never appear in the catalog.
        foreach (var descriptor in PlanCatalog.All)
        {
            if (descriptor.Hidden)
                continue;

            // Look up pricing from cache only - no fallback to USD
            var monthlyPrice = "—";
            // The dash is shown when the cache has no entry for the plan or for the requested
            // currency.
            var yearlyPrice = "—";

            if (WebAppGlobals.LocalizedPrice.TryGetValue(descriptor.Plan, out var currencyPrices) &&
                currencyPrices.TryGetValue(normalizedCurrency, out var priceData))
            {
                // A failed TryGetValue sets the out variable to null, overwriting the dash, which
                // is why the ??= lines below restore it.
                priceData.LocalizedPriceByInterval.TryGetValue(PaymentInterval.Monthly, out monthlyPrice);
                priceData.LocalizedPriceByInterval.TryGetValue(PaymentInterval.Yearly, out yearlyPrice);

                // Normalize null to default
                monthlyPrice ??= "—";
                yearlyPrice ??= "—";
            }

            plans.Add(new PlanPricingDto
            {
                Plan = descriptor.Plan,
                MonthlyPrice = monthlyPrice,
                YearlyPrice = yearlyPrice,
                Features = descriptor.Features.ToList()
            });
        }

        // All work is synchronous, so the result is wrapped in an already completed task.
        return Task.FromResult(new PricingCatalogDto { Plans = plans });
    }

    public async Task<CheckoutResultDto> CreateCheckout(string plan, string interval, string? referralCode = null)
    {
        // Parsing ignores case, so "yearly" is accepted; anything that fails to parse returns an
        // error without calling any service.
        if (!Enum.TryParse<PaymentInterval>(interval, ignoreCase: true, out var parsedInterval))
        {
            return new CheckoutResultDto { Success = false, Error = "Invalid interval. Use 'Monthly' or 'Yearly'." };
        }

        try
        {
            // The account must be provisioned before a checkout session is requested; a failure
            // returns the service's message or a generic one.
            var provision = await _loginService.EnsureAccountProvisionedAsync();
            if (!provision.Success)
            {
                return new CheckoutResultDto
                {
                    Success = false,
                    Error = provision.UserMessage ?? "Could not prepare your account. Please try again.",
                };
            }

            // The caller's original interval string is forwarded, not the parsed enum value.
            var response = await _authApiGateway.CreateCheckoutSessionAsync(plan, interval, referralCode);

            if (response is null)
            {
                return new CheckoutResultDto { Success = false, Error = "Failed to create checkout session." };
            }

            // A non-empty checkout URL always means success, whatever Error or Messsage hold.
            if (!string.IsNullOrEmpty(response.CheckoutUrl))
            {
                return new CheckoutResultDto
                {
                    Success = true,
                    CheckoutUrl = response.CheckoutUrl
                };
            }

            // No error but a message present counts as success with no URL, so the client receives
            // Success true and nothing to open.
            if (string.IsNullOrEmpty(response.Error) && !string.IsNullOrEmpty(response.Messsage))
            {
                return new CheckoutResultDto
                {
                    Success = true,
                    CheckoutUrl = null
                };
            }

            // Any other response is a failure, using the server's error text if given.
            return new CheckoutResultDto
            {
                Success = false,
                Error = response.Error ?? "Failed to create checkout session."
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Checkout creation failed");
            // The exception's own message is passed back to the caller as the error text.
            return new CheckoutResultDto { Success = false, Error = ex.Message };
        }
    }

    public async Task<PortalResultDto> GetPortalUrl()
    {
        try
        {
            var webUrl = await _authApiGateway.CreatePortalSessionAsync();

            // A null URL from the gateway is reported as a failure rather than a success with no
            // link.
            if (webUrl is null)
            {
                return new PortalResultDto { Success = false, Error = "Failed to create portal session." };
            }

            return new PortalResultDto { Success = true, PortalUrl = webUrl };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Portal session creation failed");
            return new PortalResultDto { Success = false, Error = ex.Message };
        }
    }
}
