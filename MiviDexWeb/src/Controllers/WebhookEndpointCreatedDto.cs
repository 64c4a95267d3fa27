namespace MiviDex.Web.Controllers;

/// <summary>
/// Answer to creating an endpoint or rotating its secret: the secret is revealed only here.
/// </summary>
public record WebhookEndpointCreatedDto(WebhookEndpointDto Endpoint, string Secret);
