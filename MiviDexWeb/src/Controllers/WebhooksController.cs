using System.Net;
using System.Net.Sockets;
using MiviDex.Web.Services;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

/// <summary>
/// Outbound webhooks — subscribe external endpoints to the daemon's broadcasts. Fires
/// alongside the existing WebSocket fan-out so nothing has to change for WS-based consumers.
/// </summary>
[ApiController]
[Route("api/webhooks")]
public class WebhooksController(IWebhookService webhooks, ILoggerFactory loggerFactory) : ControllerBase
{
	private readonly ILogger<WebhooksController> _logger = loggerFactory.CreateLogger<WebhooksController>();

	[HttpGet]
	public IActionResult List()
	{
		var projected = webhooks.List().Select(ToDto).ToArray();
		return Ok(new { endpoints = projected });
	}

	[HttpGet("{id}")]
	public IActionResult Get(string id)
	{
		var endpoint = webhooks.Get(id);
		return endpoint is null ? NotFound() : Ok(ToDto(endpoint));
	}

	[HttpPost]
	public async Task<IActionResult> Create([FromBody] WebhookCreateDto dto)
	{
		// Pre-flight SSRF check on the initial URL: fail fast with a clear message rather
		// than letting the user think the subscription was created and then discovering
		// deliveries never land. The service re-validates at delivery time because DNS
		// can change between registration and a later broadcast.
		var preflightError = await GuardAgainstPrivateDnsAsync(dto.Url);
		if (preflightError is not null)
		{
			return BadRequest(new { error = preflightError });
		}

		var (endpoint, err) = webhooks.Create(dto.Name, dto.Url, dto.Secret, dto.Events);
		// The Location header points at Get with the new id.
		return endpoint is not null ? CreatedAtAction(nameof(Get), new { id = endpoint.Id }, ToDto(endpoint)) : BadRequest(new { error = err });
	}

	[HttpPatch("{id}")]
	public async Task<IActionResult> Update(string id, [FromBody] WebhookUpdateDto dto)
	{
		// Only a URL present in the patch is pre-checked; leaving it out skips DNS entirely.
		if (dto.Url is { } url)
		{
			var preflightError = await GuardAgainstPrivateDnsAsync(url);
			if (preflightError is not null)
			{
				return BadRequest(new { error = preflightError });
			}
		}

		var (endpoint, err) = webhooks.Update(id, dto.Name, dto.Url, dto.Secret, dto.Clear, dto.Events, dto.Enabled);
		// This NotFound depends on the service's exact error text; if that wording changes, a
		// missing id comes back as 400 instead.
		if (err == "Webhook not found") return NotFound(new { error = err });
		return endpoint is not null ? Ok(ToDto(endpoint)) : BadRequest(new { error = err });
	}

	[HttpDelete("{id}")]
	public IActionResult Delete(string id) => webhooks.Delete(id) ? NoContent() : NotFound();

	/// <summary>
	/// Returns the first DNS-resolution failure as a human-readable string, or null if the
	/// URL is either malformed (left for the service's Uri check) or resolves only to
	/// non-private IPs. Mirrors the service's runtime check so the two stay consistent.
	/// </summary>
	private async Task<string?> GuardAgainstPrivateDnsAsync(string url)
	{
		try
		{
			var uri = new Uri(url);
			if (!string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
			{
				// Service already rejects non-https with its own message; no DNS needed here.
				return null;
			}
			var hostname = uri.Host;
			if (string.IsNullOrEmpty(hostname))
			{
				return null;
			}
			if (IPAddress.TryParse(hostname, out _))
			{
				// Literal-IP hosts bypass DNS entirely — the IPv6-private check in the service
				// still applies if the literal is the unspecified address etc.
				return null;
			}
			var resolved = await Dns.GetHostAddressesAsync(hostname);
			// One private address rejects the whole host even if the other results are public, and
			// only the first match is reported.
			foreach (var ip in resolved)
			{
				if (IsPrivateAddress(ip))
				{
					return $"URL hostname '{hostname}' resolves to a private/loopback/link-local address ({ip}); webhook targets must be publicly reachable.";
				}
			}
			// An empty resolution list also passes here.
			return null;
		}
		catch (UriFormatException)
		{
			// Let the service's Uri.TryCreate check produce the canonical error.
			return null;
		}
		catch (SocketException ex)
		{
			// A resolution failure blocks the save with 400, and the message names the full URL
			// rather than just the host.
			return $"Could not resolve '{url}': {ex.Message}";
		}
		catch (ArgumentException)
		{
			// Null or otherwise unusable input — let the service handle the canonical
			// error message rather than duplicating it here.
			return null;
		}
	}

	/// <summary>
	/// Catches every SSRF vector the service blocks on:
	/// <list type="bullet">
	///   <item><description>RFC1918 private (10/8, 172.16/12, 192.168/16)</description></item>
	///   <item><description>Loopback (127/8, ::1)</description></item>
	///   <item><description>Link-local (169.254/16, fe80::/10) &mdash; includes AWS/GCP metadata at 169.254.169.254</description></item>
	///   <item><description>Unspecified (0.0.0.0, ::)</description></item>
	///   <item><description>CGN / shared address space (100.64/10)</description></item>
	///   <item><description>Unique local IPv6 (fc00::/7)</description></item>
	/// </list>
	/// </summary>
	private static bool IsPrivateAddress(IPAddress ip)
	{
		if (ip.IsIPv4MappedToIPv6)
		{
			ip = ip.MapToIPv4();
		}
		if (IPAddress.IsLoopback(ip))
		{
			return true;
		}
		// IPv6 addresses are fully decided inside this branch; a family other than IPv4 or IPv6
		// falls through to false.
		if (ip.AddressFamily == AddressFamily.InterNetworkV6)
		{
			if (ip.Equals(IPAddress.IPv6Any))
			{
				// [] / [::] — binds all interfaces; never a valid web-hook target.
				return true;
			}
			if (ip.IsIPv6LinkLocal)
			{
				// fe80::/10 — broadcast-scope neighbour discovery; never legitimately routed.
				return true;
			}
			var v6 = ip.GetAddressBytes();
			// The mask drops the lowest bit of the first byte, so both fc and fd match: 0xfd &
			// 0xfe is 0xfc.
			if ((v6[0] & 0xfe) == 0xfc)
			{
				// fc00::/7 unique local addresses (RFC 4193).
				return true;
			}
			return false;
		}
		if (ip.AddressFamily == AddressFamily.InterNetwork)
		{
			var v4 = ip.GetAddressBytes();
			if (v4 is [0, _, _, _])
			{
				// 0.0.0.0 — "this network", not routable anywhere useful here.
				return true;
			}
			// Masking the second byte with 0xf0 keeps 172.16 through 172.31: 31 is 0x1f, which
			// masks to 16, while 32 stays 32.
			if (v4[0] == 10 || (v4[0] == 172 && (v4[1] & 0xf0) == 16) || (v4[0] == 192 && v4[1] == 168))
			{
				// RFC1918 private ranges.
				return true;
			}
			if (v4[0] == 169 && v4[1] == 254)
			{
				// 169.254.0.0/16 link-local, including cloud metadata endpoints.
				return true;
			}
			// Masking with 0xc0 keeps the top two bits, so second bytes 64 to 127 match and 128
			// does not.
			if (v4[0] == 100 && (v4[1] & 0xc0) == 64)
			{
				// 100.64.0.0/10 — carrier-grade NAT shared address space (RFC 6598); home users
				// behind CGN hit this even though it isn't RFC1918.
				return true;
			}
			if (v4[0] == 192 && v4[1] == 0 && (v4[2] == 0 || v4[2] == 2))
			{
				// 192.0.0.0/24 reserved + 192.0.2.0/24 TEST-NET-1 (RFC 5737) — docs usage only.
				return true;
			}
			// The 0xfe mask matches second bytes 18 and 19 only.
			if (v4[0] == 198 && (v4[1] & 0xfe) == 18)
			{
				// 198.18.0.0/15 — benchmarking range (RFC 2544).
				return true;
			}
		}
		return false;
	}

	private static WebhookEndpointDto ToDto(WebhookEndpointRecord endpoint)
	{
		return new(
			Id: endpoint.Id,
			Name: endpoint.Name,
			Url: endpoint.Url,
			Enabled: endpoint.Enabled,
			Events: endpoint.Events,
			CreatedAtUtc: endpoint.CreatedAtUtc,
			LastSuccessAtUtc: endpoint.LastSuccessAtUtc,
			LastAttemptAtUtc: endpoint.LastAttemptAtUtc,
			LastError: endpoint.LastError,
			ConsecutiveFailures: endpoint.ConsecutiveFailures);
	}
}

/// <summary>
/// Response-shaped projection — matches the view-model fields in the frontend's
/// <c>webhookModel.js</c> (camelCase JSON). Trimmed from the service record so the
/// HMAC secret doesn't leave the daemon.
/// </summary>
public record WebhookEndpointDto(
	string Id,
	string Name,
	string Url,
	bool Enabled,
	List<string> Events,
	DateTime CreatedAtUtc,
	DateTime? LastSuccessAtUtc,
	DateTime? LastAttemptAtUtc,
	string LastError,
	int ConsecutiveFailures);
