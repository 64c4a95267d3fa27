/*
 * Exposes HTTP endpoints for managing outbound webhook endpoints stored in a shared
 * WebhooksConfig. Every read or change of the endpoint list happens under config.SyncRoot, and
 * every change is saved through the _persist delegate while that lock is still held. Delivery
 * state is owned by WebhookDeliveryService: it is read to fill each DTO and reset when an
 * endpoint's target changes or the endpoint is removed. Signing secrets are returned in the
 * response only when they are created or rotated; the endpoint DTO does not carry them.
 */
using MiviDex.Common;
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Config;
using MiviDex.Web.Services.Webhooks;
using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/settings/webhooks")]
[GenerateTypeScriptApi("WebhookSettingsApi", "Outbound webhook endpoint management")]
public class WebhookSettingsController : Controller
{
	private ILogger<WebhookSettingsController> logger;
	private WebhooksConfig config;
	private WebhookDeliveryService delivery;
	private IFeatureProvider featureProvider;

	private const int MaxNameLength = 64;
	private const int MaxUrlLength = 2048;
	private const int MaxEndpoints = 10;

	/// <summary>
	/// Saves the config after each change. It defaults to ConfigUtils.SaveConfig when the
	/// constructor receives no delegate, so another save routine can be supplied in its place.
	/// </summary>
	private readonly Action<WebhooksConfig> _persist;

	public WebhookSettingsController(
		ILogger<WebhookSettingsController> logger,
		WebhooksConfig config,
		WebhookDeliveryService delivery,
		IFeatureProvider featureProvider,
		Action<WebhooksConfig>? persist = null)
	{
		this.logger = logger;
		this.config = config;
		this.delivery = delivery;
		this.featureProvider = featureProvider;
		_persist = persist ?? ConfigUtils.SaveConfig;
	}

	[ProducesResponseType<WebhookSettingsDto>(200)]
	[HttpGet]
	public IActionResult GetSettings()
	{
		List<WebhookEndpointDto> endpoints;
		lock (config.SyncRoot)
		{
			// The list is projected while the lock is held so the copy stays consistent if other
			// requests change the endpoints at the same time.
			endpoints = config.Endpoints.Select(ToDto).ToList();
		}

		var categories = WebhookEventCatalog.Categories
			.Select(c => new WebhookEventCategoryDto(c.Id, c.Token, [.. c.Events]))
			.ToList();

		return Ok(new WebhookSettingsDto(
			endpoints,
			[.. WebhookEventCatalog.All],
			categories,
			Feature.Webhooks.ToString(),
			featureProvider.HasFeature(Feature.Webhooks),
			config.SendMockEvents));
	}

	[RequiresFeature(Feature.Webhooks)]
	[ProducesResponseType<WebhookEndpointCreatedDto>(200)]
	[ProducesResponseType(400)]
	[HttpPost]
	public IActionResult CreateEndpoint([FromBody] WebhookEndpointCreateRequestDto request)
	{
		// Validation runs before the lock so that no lock is held while a bad request is rejected.
		// Only the endpoint limit needs the lock.
		var validationError = Validate(request.Name, request.Url, request.Events);
		if (validationError != null)
		{
			return BadRequest(validationError);
		}

		var secret = GenerateSecret();
		var entry = new WebhookEndpointEntry
		{
			Id = Guid.NewGuid().ToString("N"),
			Name = request.Name.Trim(),
			Url = request.Url.Trim(),
			Secret = secret,
			Enabled = request.Enabled,
			Events = request.Events ?? [],
			CreatedAtUtc = DateTime.UtcNow.ToString("O")
		};

		lock (config.SyncRoot)
		{
			// The count is checked under the same lock as the Add. Two parallel creates therefore
			// cannot both pass when 9 endpoints exist and end up with 11.
			if (config.Endpoints.Count >= MaxEndpoints)
			{
				return BadRequest($"cannot create webhook endpoint: at most {MaxEndpoints} endpoints are supported");
			}

			config.Endpoints.Add(entry);
			_persist(config);
		}

		logger.LogInformation("Webhook endpoint {EndpointName} created ({EndpointId})", entry.Name, entry.Id);
		return Ok(new WebhookEndpointCreatedDto(ToDto(entry), secret));
	}

	[RequiresFeature(Feature.Webhooks)]
	[ProducesResponseType<WebhookEndpointDto>(200)]
	[ProducesResponseType(400)]
	[ProducesResponseType(404)]
	[HttpPut("{id}")]
	public IActionResult UpdateEndpoint(string id, [FromBody] WebhookEndpointUpdateRequestDto request)
	{
		lock (config.SyncRoot)
		{
			// A missing id returns 404 before the request body is validated, so an unknown id with
			// an invalid body still gets NotFound.
			var entry = config.Endpoints.FirstOrDefault(e => e.Id == id);
			if (entry == null)
			{
				return NotFound();
			}

			var validationError = Validate(request.Name, request.Url, request.Events);
			if (validationError != null)
			{
				return BadRequest(validationError);
			}

			var tidyUrl = request.Url.Trim();
			// Changing the target URL invalidates all past delivery status
			if (!string.Equals(entry.Url, tidyUrl, StringComparison.Ordinal))
			{
				delivery.ResetStatus(entry.Id);
			}

			entry.Name = request.Name.Trim();
			entry.Url = tidyUrl;
			entry.Enabled = request.Enabled;
			// A null event list is stored as empty, the same as at creation.
			entry.Events = request.Events ?? [];
			_persist(config);

			return Ok(ToDto(entry));
		}
	}

	[RequiresFeature(Feature.Webhooks)]
	[ProducesResponseType(200)]
	[ProducesResponseType(404)]
	[HttpDelete("{id}")]
	public IActionResult DeleteEndpoint(string id)
	{
		lock (config.SyncRoot)
		{
			var removed = config.Endpoints.RemoveAll(e => e.Id == id);
			if (removed == 0)
			{
				return NotFound();
			}

			// Delivery status is reset only after at least one entry is removed, so unknown ids
			// leave the service untouched.
			delivery.ResetStatus(id);
			_persist(config);
		}

		logger.LogInformation("Webhook endpoint {EndpointId} deleted", id);
		return Ok();
	}

	[RequiresFeature(Feature.Webhooks)]
	[ProducesResponseType<WebhookEndpointCreatedDto>(200)]
	[ProducesResponseType(404)]
	[HttpPost("{id}/rotate-secret")]
	public IActionResult RotateSecret(string id)
	{
		var newSecret = GenerateSecret();
		WebhookEndpointEntry? entry;
		lock (config.SyncRoot)
		{
			entry = config.Endpoints.FirstOrDefault(e => e.Id == id);
			if (entry == null)
			{
				return NotFound();
			}

			// The old secret is overwritten right away. There is no overlap period during which
			// both secrets are kept.
			entry.Secret = newSecret;
			_persist(config);
		}

		logger.LogInformation("Webhook endpoint {EndpointId} secret rotated", id);
		// The new secret is revealed once, like at creation time
		return Ok(new WebhookEndpointCreatedDto(ToDto(entry), newSecret));
	}

	[RequiresFeature(Feature.Webhooks)]
	[ProducesResponseType<WebhookTestResultDto>(200)]
	[ProducesResponseType(404)]
	[HttpPost("{id}/test")]
	public async Task<IActionResult> TestEndpoint(string id)
	{
		WebhookEndpointEntry? entry;
		lock (config.SyncRoot)
		{
			entry = config.Endpoints.FirstOrDefault(e => e.Id == id);
		}

		if (entry == null)
		{
			return NotFound();
		}

		// The send is awaited after the lock is released, because a lock statement cannot contain
		// an await.
		var result = await delivery.SendTestAsync(entry);
		return Ok(new WebhookTestResultDto(result.Success, result.HttpStatus, result.Error, result.DurationMs));
	}

	[RequiresFeature(Feature.Webhooks)]
	[ProducesResponseType(200)]
	[HttpPut("options")]
	public IActionResult UpdateOptions([FromBody] WebhookOptionsUpdateRequestDto request)
	{
		lock (config.SyncRoot)
		{
			config.SendMockEvents = request.SendMockEvents;
			_persist(config);
		}

		return Ok();
	}

	private WebhookEndpointDto ToDto(WebhookEndpointEntry entry)
	{
		// A null status means the endpoint has no delivery record yet. It maps to null timestamps,
		// a null error and 0 consecutive failures.
		var status = delivery.GetStatus(entry.Id);
		return new WebhookEndpointDto(
			entry.Id,
			entry.Name,
			entry.Url,
			entry.Enabled,
			[.. entry.Events],
			ParseCreatedAt(entry.CreatedAtUtc),
			status?.LastSuccessAtUtc,
			status?.LastAttemptAtUtc,
			status?.LastError,
			status?.ConsecutiveFailures ?? 0);
	}

	private static DateTime ParseCreatedAt(string? createdAtUtc)
	{
		// CreatedAtUtc is written with the "O" round-trip format, and RoundtripKind keeps its UTC
		// kind when it is read back. A null or unparsable value yields DateTime.MinValue instead
		// of throwing.
		return DateTime.TryParse(createdAtUtc, System.Globalization.CultureInfo.InvariantCulture,
			System.Globalization.DateTimeStyles.RoundtripKind, out var value)
			? value
			: DateTime.MinValue;
	}

	/// <summary>
	/// Returns the first error message found, or null if the input is valid. For example, the name
	/// "   " trims to length 0 and fails the first check.
	/// </summary>
	private static string? Validate(string? name, string? url, List<string>? events)
	{
		var cleanName = name?.Trim() ?? "";
		if (cleanName.Length == 0 || cleanName.Length > MaxNameLength)
		{
			return $"name must be 1-{MaxNameLength} characters";
		}

		var cleanUrl = url?.Trim() ?? "";
		if (cleanUrl.Length == 0 || cleanUrl.Length > MaxUrlLength)
		{
			return $"url must be an absolute http(s) URL of at most {MaxUrlLength} characters";
		}

		if (!Uri.TryCreate(cleanUrl, UriKind.Absolute, out var uri)
			|| (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
		{
			return $"url must be an absolute http(s) URL of at most {MaxUrlLength} characters";
		}

		// A null event list is allowed. Each value that is present must be a known event or
		// category.
		if (events != null)
		{
			foreach (var value in events)
			{
				if (!WebhookEventCatalog.IsValidSubscriptionValue(value))
				{
					return $"unknown event or category: {value}";
				}
			}
		}

		return null;
	}

	private static string GenerateSecret()
	{
		// Takes 32 random bytes, giving 64 lowercase hex characters. With the "whsec_" prefix the
		// secret is 70 characters long.
		return "whsec_" + Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
	}
}
