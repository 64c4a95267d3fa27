namespace MiviDex.Web.Controllers;

/// <summary>
/// Answer of GET /api/settings/webhooks: the endpoints, the event catalog, the feature that
/// unlocks editing and whether the account holds it.
/// </summary>
public record WebhookSettingsDto(
	List<WebhookEndpointDto> Endpoints,
	List<string> AvailableEvents,
	List<WebhookEventCategoryDto> Categories,
	string RequiredFeature,
	bool FeatureAvailable,
	bool SendMockEvents);
