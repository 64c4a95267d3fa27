/*
 * Manages companion remote-control pairing tokens stored in RpcPairingTokenStore. Each token is
 * registered under a client id of the form "companion:{32-hex id}:{URL-escaped name}", for example
 * "companion:ab12…:Stage%20Left". Listing parses that string back and skips registrations without
 * the prefix. Revoking finds the client id by its "companion:{id}:" prefix, removes it from the
 * store and de-authenticates live connections through RpcWebSocketServer. The token value is
 * returned only by CreateToken, since the list DTO carries just the id, name and creation time.
 */
using MiviDex.Common;
using MiviDex.Rpc;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/settings/companion/pairing")]
[GenerateTypeScriptApi("CompanionPairingApi", "Companion remote-control pairing token management")]
public class CompanionPairingController : Controller
{
    private ILogger<CompanionPairingController> _logger;
    private RpcPairingTokenStore _tokenStore;
    private RpcWebSocketServer _rpcServer;

    private const string ClientIdPrefix = "companion:";
    private const int MaxNameLength = 64;

    public CompanionPairingController(
        ILogger<CompanionPairingController> logger,
        RpcPairingTokenStore tokenStore,
        RpcWebSocketServer rpcServer)
    {
        _logger = logger;
        _tokenStore = tokenStore;
        _rpcServer = rpcServer;
    }

    [ProducesResponseType(typeof(List<CompanionPairingTokenDto>), StatusCodes.Status200OK)]
    [HttpGet]
    public IActionResult ListTokens()
    {
        var tokens = new List<CompanionPairingTokenDto>();
        foreach (var registration in _tokenStore.List())
        {
            if (TryParseClientId(registration.ClientId, out var id, out var name))
            {
                tokens.Add(new CompanionPairingTokenDto(id, name, registration.CreatedAtUtc));
            }
        }
        // Tokens are returned oldest first by CreatedAtUtc.
        return Ok(tokens.OrderBy(token => token.CreatedAtUtc).ToList());
    }

    [ProducesResponseType(typeof(CompanionPairingCreatedDto), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [HttpPost]
    public IActionResult CreateToken([FromBody] CompanionPairingCreateRequestDto request)
    {
        // The name is trimmed before the length check, so a whitespace-only name becomes empty and
        // gets a 400. The 64-character limit applies to the unescaped name.
        var name = request.Name.Trim();
        if (name.Length == 0 || name.Length > MaxNameLength)
        {
            return BadRequest($"cannot create pairing token: name must be 1-{MaxNameLength} characters");
        }

        var id = Guid.NewGuid().ToString("N");
        var token = RpcPairingTokenStore.GenerateToken();
        // EscapeDataString turns ':' into %3A, so the name cannot add separators. The GUID in "N"
        // format has no colons, which keeps the id to name split unambiguous.
        _tokenStore.Register(token, $"{ClientIdPrefix}{id}:{Uri.EscapeDataString(name)}");

        _logger.LogInformation("Companion pairing token {TokenName} created ({TokenId})", name, id);
        return Ok(new CompanionPairingCreatedDto(id, name, token));
    }

    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HttpDelete("{id}")]
    public IActionResult RevokeToken(string id)
    {
        // The trailing colon in the prefix keeps id "ab" from matching a client id that starts
        // "companion:abc…".
        var clientId = _tokenStore.List()
            .Select(registration => registration.ClientId)
            .FirstOrDefault(candidate => candidate.StartsWith($"{ClientIdPrefix}{id}:", StringComparison.Ordinal));
        if (clientId is null)
        {
            return NotFound();
        }

        _tokenStore.RevokeClient(clientId);
        // The returned count of de-authenticated connections is only logged.
        var deElevated = _rpcServer.DeauthenticateClient(clientId);
        _logger.LogInformation("Companion pairing token {TokenId} revoked, {Count} live connection(s) de-elevated", id, deElevated);
        return Ok();
    }

    /// <summary>
    /// Returns false with both outputs empty when the prefix is missing, the id segment is empty or
    /// no second colon exists.
    /// </summary>
    private static bool TryParseClientId(string clientId, out string id, out string name)
    {
        id = "";
        name = "";
        if (!clientId.StartsWith(ClientIdPrefix, StringComparison.Ordinal))
        {
            return false;
        }

        // Splitting into at most two parts at the first colon turns "abc:Stage%20Left" into "abc"
        // and "Stage%20Left", and unescaping then yields "Stage Left".
        var parts = clientId[ClientIdPrefix.Length..].Split(':', 2);
        if (parts.Length != 2 || parts[0].Length == 0)
        {
            return false;
        }

        id = parts[0];
        name = Uri.UnescapeDataString(parts[1]);
        return true;
    }
}
