using MiviDex.Web.Services.StreamTextures;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

/// <summary>
/// WHIP ingestion endpoints for GPU-local stream textures. The external encoder (OBS,
/// ffmpeg) POSTs an SDP offer to the token-capability URL; the response SDP is the
/// answer.
/// </summary>
[ApiController]
[Route("api/streams/whip")]
public sealed class StreamTextureController : Controller
{
    /// <summary>
    /// Scoped per request by the container; the controller keeps no session state of its own.
    /// </summary>
    private readonly StreamTextureSessionService _sessions;

    /// <summary>
    /// Upper bound on an SDP offer body. A complete SDP is a few KB; this is a generous
    /// ceiling.
    /// </summary>
    private const long MaxSdpBytes = 1024 * 1024;

    public StreamTextureController(StreamTextureSessionService sessions) => _sessions = sessions;

    /// <summary>
    /// WHIP POST: body is the ingress's SDP offer; on success returns the gateway's
    /// <c>application/sdp</c> answer with 201 and a relative <c>Location</c> for DELETE.
    /// 404 for an unknown session, 403 for a rejected caller, 400 for a malformed or
    /// oversized offer.
    /// </summary>
    [HttpPost("{token}")]
    public async Task<IActionResult> AcceptOffer(string token)
    {
        // Check Content-Length up front (no body read), then check the size of the read body again.
        if (Request.ContentLength > MaxSdpBytes)
        {
            return BadRequest("An application/sdp body is required.");
        }

        // StartsWith rather than equality so a parameterised type such as "application/sdp;
        // charset=utf-8" is still accepted.
        if (Request.ContentType is null
            || !Request.ContentType.StartsWith("application/sdp", StringComparison.OrdinalIgnoreCase))
        {
            return BadRequest("An application/sdp body is required.");
        }

        // The body is decoded as UTF-8 whatever charset the Content-Type names.
        using var reader = new StreamReader(Request.Body, System.Text.Encoding.UTF8);
        var offerSdp = await reader.ReadToEndAsync();
        // A chunked upload has no Content-Length, so the earlier check passes; only this byte
        // count of the read text enforces the ceiling.
        if (System.Text.Encoding.UTF8.GetByteCount(offerSdp) > MaxSdpBytes
            || string.IsNullOrWhiteSpace(offerSdp))
        {
            return BadRequest("The SDP offer is empty or too large.");
        }

        // The exception type from the session service selects the status code: KeyNotFound gives
        // 404, UnauthorizedAccess gives 403, InvalidOperation gives 400.
        try
        {
            var answer = await _sessions.AcceptWhipOfferAsync(token, offerSdp);
            // The relative Location matches the DELETE route, so the encoder can end the session
            // with the same token.
            Response.Headers.Location = $"/api/streams/whip/{token}";
            return new ContentResult { Content = answer, ContentType = "application/sdp", StatusCode = StatusCodes.Status201Created };
        }
        catch (KeyNotFoundException ex) { return NotFound(ex.Message); }
        catch (UnauthorizedAccessException ex) { return StatusCode(StatusCodes.Status403Forbidden, ex.Message); }
        catch (InvalidOperationException ex) { return BadRequest(ex.Message); }
    }

    /// <summary>
    /// WHIP DELETE: closes the session for the token.
    /// </summary>
    [HttpDelete("{token}")]
    public async Task<IActionResult> Close(string token)
    {
        // Returns 204 whatever the service does with an unknown token, unless it throws.
        await _sessions.CloseWhipAsync(token);
        return NoContent();
    }
}
