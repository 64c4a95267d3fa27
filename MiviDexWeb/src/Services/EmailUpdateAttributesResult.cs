using Amazon.CognitoIdentityProvider.Model;

namespace MiviDex.Web.Services;

/// <summary>
/// Result of a Cognito authenticated update-user-attributes operation.
/// </summary>
public record EmailUpdateAttributesResult(bool Success, string? Error, CodeDeliveryDetails? CodeDelivery);
