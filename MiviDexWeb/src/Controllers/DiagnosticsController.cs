/*
 * Serves the HTTP endpoints under api/diagnostics for reading and changing the
 * performance-diagnostics settings and for getting data from PerfDiagnosticsService. The update
 * action writes the DTO into the shared config and saves it straight away. The watch and snapshot
 * actions both signal the service that someone is watching, while health only reads the current
 * value.
 */
using System.Text.Json.Serialization;
using MiviDex.Web.Config;
using MiviDex.Web.Services.Diagnostics;
using MiviDex.Web.Websocket.Messages.UI;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

/// <summary>
/// Used for both GET and PUT. ShareSummary maps to the config's ExportEnabled.
/// </summary>
public class DiagnosticsSettingsDto
{
    public bool Enabled { get; set; }
    public bool ShareSummary { get; set; }
}

[ApiController]
[Route("api/diagnostics/")]
public class DiagnosticsController : Controller
{
    private readonly PerfDiagnosticsService _diagnostics;
    private readonly PerfDiagnosticsConfig _config;

    public DiagnosticsController(PerfDiagnosticsService diagnostics, PerfDiagnosticsConfig config)
    {
        _diagnostics = diagnostics;
        _config = config;
    }

    [HttpGet("settings")]
    public ActionResult<DiagnosticsSettingsDto> GetSettings()
    {
        return Ok(new DiagnosticsSettingsDto
        {
            Enabled = _config.Enabled,
            ShareSummary = _config.ExportEnabled,
        });
    }

    [HttpPut("settings")]
    public ActionResult<DiagnosticsSettingsDto> UpdateSettings([FromBody] DiagnosticsSettingsDto settings)
    {
        _config.Enabled = settings.Enabled;
        _config.ExportEnabled = settings.ShareSummary;
        // The config is saved only after both fields are set, and the response echoes the request
        // rather than re-reading the config.
        MiviDex.Common.Config.ConfigUtils.SaveConfig(_config);
        return Ok(settings);
    }

    [HttpPost("watch")]
    public IActionResult Watch()
    {
        _diagnostics.NotifyWatching();
        return Ok();
    }

    [HttpGet("snapshot")]
    public ActionResult<IngameDiagnosticsSnapshotMessage> Snapshot()
    {
        // Fetching a snapshot also counts as watching, so the service is signalled before the
        // detail is built.
        _diagnostics.NotifyWatching();
        return Ok(_diagnostics.BuildDetail());
    }

    [HttpGet("health")]
    public ActionResult<IngamePipelineHealthMessage> Health()
    {
        return Ok(_diagnostics.CurrentHealth);
    }
}
