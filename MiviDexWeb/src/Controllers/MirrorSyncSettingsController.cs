/*
 * Reads and writes two mirror sync settings held by the injected MirrorSyncConfig: the keep-synced
 * flag and the time offset in seconds. GET copies both current values into one DTO. Each setting
 * has its own PUT route with a small request body, whose value goes to the config's setter and is
 * answered with an empty 200.
 */
using MiviDex.Common.Config;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/mirrorsync/settings")]
public class MirrorSyncSettingsController : Controller
{
    private readonly MirrorSyncConfig _config;

    public MirrorSyncSettingsController(MirrorSyncConfig config)
    {
        _config = config;
    }

    public class MirrorSyncSettingsDto
    {
        public bool KeepSynced { get; set; }
        public double TimeOffset { get; set; }
    }

    public class KeepSyncedRequest
    {
        public bool Enabled { get; set; }
    }

    public class TimeOffsetRequest
    {
        public double Seconds { get; set; }
    }

    /// <summary>
    /// Get current mirror sync settings
    /// </summary>
    [HttpGet]
    [ProducesResponseType(typeof(MirrorSyncSettingsDto), 200)]
    public IActionResult Get()
    {
        return Ok(new MirrorSyncSettingsDto
        {
            KeepSynced = _config.KeepSynced,
            TimeOffset = _config.TimeOffset
        });
    }

    /// <summary>
    /// Set keep-synced
    /// </summary>
    [HttpPut("keep-synced")]
    [ProducesResponseType(200)]
    public IActionResult UpdateKeepSynced([FromBody] KeepSyncedRequest request)
    {
        _config.SetKeepSynced(request.Enabled);
        return Ok();
    }

    /// <summary>
    /// Set mirror time offset in seconds
    /// </summary>
    [HttpPut("time-offset")]
    [ProducesResponseType(200)]
    public IActionResult UpdateTimeOffset([FromBody] TimeOffsetRequest request)
    {
        // NaN and positive or negative infinity are rejected with 400 before they reach the
        // config. Any finite value, such as -1.5 or 0, is passed through unchanged.
        if (!double.IsFinite(request.Seconds))
        {
            return BadRequest();
        }

        _config.SetTimeOffset(request.Seconds);
        return Ok();
    }
}
