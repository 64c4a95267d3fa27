using MiviDex.Web.Api.Dto;

namespace MiviDex.Web.Services;

/// <summary>
/// The signed account, subscription and billing calls of the auth API gateway.
/// </summary>
public interface IAuthApiGateway
{
    Task<SignUpResult> SignUpAsync(string userEmail, string firstName, string lastName, string? referralCode, CancellationToken ct = default);
    Task<SessionAuthResponse> GetSessionAuthToken(CancellationToken ct = default);
    Task<SubscriptionStatusResponse> GetSubscriptionStatus(CancellationToken ct = default);
    Task<SubscriptionLookup> GetSubscriptionLookupAsync(CancellationToken ct = default);
    /// <summary>
    /// Null when the gateway answers without a url.
    /// </summary>
    Task<string?> CreatePortalSessionAsync(CancellationToken ct = default);
    Task<CodeChallengeFeaturesResponseDto> RequestCodeChallengeWithFeatures(string challengeString, CancellationToken ct = default);
    Task<CheckoutResponse> CreateCheckoutSessionAsync(string planId, string interval, string? referralCode, CancellationToken ct = default);
}
