using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using MiviDex.Web.Services.OverlayHealth;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Controllers;

/// <summary>
/// OverlayHealth API - overlay-to-launcher loaded-state reporting and monitoring reads.
/// </summary>
// Not marked [LocalRequestOnly]: the overlay is served cross-origin and is the target reporter.
[ApiController]
[Route("api/overlay")]
public class OverlayHealthController : ControllerBase
{
    private readonly OverlayHealthService _service;
    private readonly ILogger<OverlayHealthController> _logger;

    public OverlayHealthController(OverlayHealthService service, ILogger<OverlayHealthController> logger)
    {
        _service = service;
        _logger = logger;
    }

    /// <summary>
    /// Record an overlay's DOM-loaded signal for one league.
    /// </summary>
    /// <remarks>
    /// The body is read raw and deserialised here rather than bound. A missing, unreadable,
    /// malformed or null report answers 400; an accepted report answers 202.
    /// </remarks>
    [HttpPost("health")]
    [ProducesResponseType(StatusCodes.Status202Accepted)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public async Task<IActionResult> Report()
    {
        // When reports are not being accepted, answer 202 before the body is read.
        if (!_service.IsAcceptingReports)
            return Accepted();

        // Reading by hand lets read failures and malformed JSON both map to 400 instead of the
        // framework's default model-binding response.
        string body;
        try
        {
            using var reader = new StreamReader(Request.Body, Encoding.UTF8);
            body = await reader.ReadToEndAsync(Request.HttpContext.RequestAborted);
        }
        catch (BadHttpRequestException)
        {
            return BadRequest();
        }
        catch (OperationCanceledException) when (Request.HttpContext.RequestAborted.IsCancellationRequested)
        {
            return BadRequest();
        }

        // An empty or whitespace body is rejected before deserialising, since the serializer would
        // throw on it anyway.
        if (string.IsNullOrWhiteSpace(body))
            return BadRequest();

        OverlayHealthReportDto? report;
        try
        {
            report = JsonSerializer.Deserialize<OverlayHealthReportDto>(body, OverlayHealthJson.Options);
        }
        catch (JsonException ex)
        {
            // Logged at debug only, because overlays may post malformed reports often and they are
            // simply discarded.
            _logger.LogDebug(ex, "Discarding malformed overlay health report");
            return BadRequest();
        }

        // The literal JSON "null" deserialises without error to a null report, so it needs its own
        // check.
        if (report is null)
            return BadRequest();

        _service.Ingest(report);
        return Accepted();
    }

    /// <summary>
    /// All current per-league readiness. Not gated on overlay health - the launcher's own monitoring UI reads it.
    /// </summary>
    [HttpGet("health")]
    [ProducesResponseType<IReadOnlyList<OverlayHealthSnapshot>>(StatusCodes.Status200OK)]
    public IActionResult Snapshot()
    {
        return Ok(_service.GetSnapshot());
    }
}
