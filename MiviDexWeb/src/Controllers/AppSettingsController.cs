/*
 * Settings HTTP API under api/settings/ for the desktop app's web front end. GET endpoints read
 * straight from the injected config objects. POST and PATCH endpoints write into those same
 * instances in place, and several then persist them with ConfigUtils.SaveConfig. Patch-cache
 * endpoints pass the work to CommunityDragonManagerV2 and turn a false result or any exception
 * into a 400 carrying an RspErr message. The port change and the elevated restart each start a
 * background task that waits briefly, so the HTTP response can go out before the process exits or
 * restarts.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using System.Text.Json;
using MiviDex.Common;
using MiviDex.Common.Config;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Hotkey;
using MiviDex.Common.Utils;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using MiviDex.Web.Websocket.Messages.UI;
using MiviDex.Common.Dtos;
using NordeTec.Telemetry;
using MiviDex.GameLib.Config;
using Task = System.Threading.Tasks.Task;
using MiviDex.Common.Auth.Filters;

namespace MiviDex.Web.Controllers;

/// <summary>
/// With ApiController, a [FromBody] DTO that fails model binding gets an automatic 400 before the
/// action runs, and simple parameters such as locale bind from the route or query string.
/// </summary>
[ApiController]
[Route("api/settings/")]
public class AppSettingsController : Controller
{
    private readonly ILogger<AppSettingsController> _logger;
    /// <summary>
    /// The MVC JSON options are kept so SetApp's manual deserialization uses the same serializer
    /// settings, naming policy included, as normal body binding.
    /// </summary>
    private readonly JsonOptions _jsonOptions;
    private readonly CastermodeConfig _castermodeConfig;
    private readonly AppConfig _appConfig;
    private readonly GameDetectionConfig _detectionConfig;
    private readonly GameCameraConfig _gameCameraConfig;
    private readonly CommunityDragonConfig _cDragonConfig;
    private readonly CommunityDragonManagerV2 _cDragonManager;
    private readonly IServiceProvider _serviceProvider;
    private readonly IUpdateProvider _updateProvider;

    public AppSettingsController(ILogger<AppSettingsController> logger, AppConfig appConfig,
        CastermodeConfig castermodeConfig,
        CommunityDragonConfig cDragonConfig, CommunityDragonManagerV2 cDragonManager,
        IServiceProvider serviceProvider, IUpdateProvider updateProvider, GameDetectionConfig detectionConfig,
        GameCameraConfig gameCameraConfig,
        IOptions<JsonOptions> jsonOptions)
    {
        _logger = logger;
        _jsonOptions = jsonOptions.Value;
        _castermodeConfig = castermodeConfig;
        _appConfig = appConfig;
        _detectionConfig = detectionConfig;
        _gameCameraConfig = gameCameraConfig;
        _cDragonConfig = cDragonConfig;
        _cDragonManager = cDragonManager;
        _serviceProvider = serviceProvider;
        _updateProvider = updateProvider;
    }
    
    [HttpGet("app")]
    [ProducesResponseType(typeof(AppConfig), 200)]
    public AppConfig GetApp()
    {
        _logger.LogTrace("App Config requested");
        return _appConfig;
    }
    
    /// <summary>
    /// The body is taken as a raw JsonElement, not as AppConfig, so the original payload can go to
    /// ReflectionUtils.CopyPresentProperties along with the parsed object and the live config.
    /// </summary>
    [HttpPost("app")]
    [ProducesResponseType(201)]
    [ProducesResponseType(400)]
    public ActionResult<AppConfig> SetApp([FromBody] JsonElement payload)
    {
        _logger.LogTrace("App Config set request");

        // Arrays, strings, numbers and JSON null are rejected here, before any deserialization is
        // tried.
        if (payload.ValueKind != JsonValueKind.Object)
        {
            return BadRequest();
        }

        AppConfig? appConfig;
        try
        {
            // GetRawText re-serializes the element so the standard deserializer can run on it with
            // the MVC options; a JsonException becomes a logged 400 instead of a 500.
            appConfig = JsonSerializer.Deserialize<AppConfig>(payload.GetRawText(), _jsonOptions.JsonSerializerOptions);
        }
        catch (JsonException ex)
        {
            _logger.LogWarning(ex, "App Config set request had an unreadable body");
            return BadRequest();
        }

        if (appConfig == null)
        {
            return BadRequest();
        }
        
        // A port of 0 counts as "not sent". Example: the live port is 5000 and the payload has
        // 5001, so the live config takes 5001 and the process exits after one second, which leaves
        // time for the save below and the 201 response.
        if (appConfig.Port != 0 && appConfig.Port != _appConfig.Port)
        {
            _logger.LogInformation("Port change detected. Restarting with new port {Port}", appConfig.Port);
            _appConfig.Port = appConfig.Port;
            Task.Run(() =>
            {
                Thread.Sleep(1000);
                Environment.Exit(0);
            });
        }
        
        // The client's ReleaseChannel is replaced with the current value, so even if the payload
        // names it the copy writes back the same channel and this endpoint cannot change it.
        appConfig.ReleaseChannel = _appConfig.ReleaseChannel;
        ReflectionUtils.CopyPresentProperties(appConfig, _appConfig, payload);

        ConfigUtils.SaveConfig(_appConfig);
        
        // Returns 201 with the whole live config after the merge, not just the fields the client
        // sent.
        return CreatedAtAction(nameof(SetApp), _appConfig);
    }

    public record GameDetectionSettingsDto(bool AutoDetectTeamSides, bool AutoAddPlayers);

    [HttpGet("detection")]
    [ProducesResponseType(typeof(GameDetectionSettingsDto), 200)]
    public IActionResult GetDetectionSettings()
    {
        return Ok(new GameDetectionSettingsDto(_detectionConfig.AutoDetectTeamSides, _detectionConfig.AutoAddPlayers));
    }

    /// <summary>
    /// Both flags are overwritten. Because these are positional records, a field left out of the
    /// JSON binds as false rather than leaving the stored value alone.
    /// </summary>
    [HttpPost("detection")]
    [ProducesResponseType(200)]
    public IActionResult SetDetectionSettings([FromBody] GameDetectionSettingsDto settings)
    {
        _detectionConfig.AutoDetectTeamSides = settings.AutoDetectTeamSides;
        _detectionConfig.AutoAddPlayers = settings.AutoAddPlayers;
        ConfigUtils.SaveConfig(_detectionConfig);
        _logger.LogInformation("Game detection settings updated: AutoDetectTeamSides={Detect}, AutoAddPlayers={Add}",
            settings.AutoDetectTeamSides, settings.AutoAddPlayers);
        return Ok();
    }

    /// <summary>
    /// Both DTOs below map onto the same GameCameraConfig, so each setter saves that whole object,
    /// including the other DTO's field.
    /// </summary>
    public record GameCameraSettingsDto(bool AutoUnlockZoomOnConnect);
    public record FloatingTextFixSettingsDto(bool FixSpectatorGoldFloatingText);

    [HttpGet("game-camera")]
    [ProducesResponseType(typeof(GameCameraSettingsDto), 200)]
    public IActionResult GetGameCameraSettings()
    {
        return Ok(new GameCameraSettingsDto(_gameCameraConfig.AutoUnlockZoomOnConnect));
    }

    /// <summary>
    /// Only the write is marked RequiresBasicTier; GetGameCameraSettings has no such attribute.
    /// </summary>
    [HttpPost("game-camera")]
    [RequiresBasicTier]
    [ProducesResponseType(200)]
    public IActionResult SetGameCameraSettings([FromBody] GameCameraSettingsDto settings)
    {
        _gameCameraConfig.AutoUnlockZoomOnConnect = settings.AutoUnlockZoomOnConnect;
        ConfigUtils.SaveConfig(_gameCameraConfig);
        return Ok(settings);
    }

    [HttpGet("floating-text-fix")]
    [ProducesResponseType(typeof(FloatingTextFixSettingsDto), 200)]
    public IActionResult GetFloatingTextFixSettings()
    {
        return Ok(new FloatingTextFixSettingsDto(_gameCameraConfig.FixSpectatorGoldFloatingText));
    }

    [HttpPost("floating-text-fix")]
    [ProducesResponseType(200)]
    public IActionResult SetFloatingTextFixSettings([FromBody] FloatingTextFixSettingsDto settings)
    {
        _gameCameraConfig.FixSpectatorGoldFloatingText = settings.FixSpectatorGoldFloatingText;
        ConfigUtils.SaveConfig(_gameCameraConfig);
        return Ok(settings);
    }

    /// <summary>
    /// The locale comes from the query string and is stored as given. Nothing here calls
    /// ConfigUtils.SaveConfig, unlike the other setters.
    /// </summary>
    [HttpPost("locale")]
    [ProducesResponseType(201)]
    [ProducesResponseType(400)]
    public ActionResult<string> SetAppLocale(string locale)
    {
        _logger.LogDebug("Interface Locale set request");
        _appConfig.AppLocale = locale;
        _logger.LogInformation("Interface Locale set");
        return Ok(_appConfig.AppLocale);
    }

    [HttpGet("locale")]
    public string GetAppLocale()
    {
        _logger.LogDebug("Interface Locale requested");
        return _appConfig.AppLocale;
    }
    
    
    [HttpGet("update")]
    public IActionResult CheckForUpdates()
    {
        // A GET with a side effect. Whether or not an update is found, the client always gets an
        // empty 200.
        _updateProvider.CheckForAndDisplayUpdate();
        return Ok();
    }

    [HttpGet("can-update")]
    [ProducesResponseType(typeof(bool), 200)]
    public IActionResult CanUpdate()
    {
        var canUpdate = _updateProvider.CanUpdate();
        return Ok(canUpdate);
    }

    [HttpGet("castermode")]
    [ProducesResponseType(typeof(CasterModeConfigDto), 200)]
    public IActionResult GetHotKeyConfig()
    {
        return Ok(_castermodeConfig.GetConfig());
    }

    [HttpGet("hotkeys/enabled")]
    [ProducesResponseType(typeof(bool), 200)]
    public IActionResult GetHotKeysEnabled()
    {
        return Ok(_appConfig.HotkeysEnabled);
    }
    
    [HttpGet("theme")]
    [ProducesResponseType(typeof(string), 200)]
    public IActionResult GetAppTheme()
    {
        return Ok(_appConfig.AppTheme);
    }

    [HttpPost("hotkeys/enable")]
    public IActionResult EnableHotKeys()
    {
        SetHotkeysEnabled(true);
        return Ok();
    }

    [HttpPost("hotkeys/disable")]
    public IActionResult DisableHotKeys()
    {
        SetHotkeysEnabled(false);
        return Ok();
    }

    /// <summary>
    /// Shared by the enable and disable endpoints so both flip the flag and persist it the same
    /// way.
    /// </summary>
    private void SetHotkeysEnabled(bool enabled)
    {
        _appConfig.HotkeysEnabled = enabled;
        ConfigUtils.SaveConfig(_appConfig);
    }

    [HttpPost("castermode/update")]
    public IActionResult UpdateHotKeys([FromBody] CasterModeConfigDto hotkeyConfig)
    {
        // Persisting and applying the caster-mode hotkeys is left entirely to
        // CastermodeConfig.UpdateCasterModeConfig.
        _castermodeConfig.UpdateCasterModeConfig(hotkeyConfig);
        return Ok();
    }

    #region LoL Patch Management Endpoints

    /// <summary>
    /// One row per cached patch: the raw cache key, its last-used time, and the manager's status
    /// enum as a string.
    /// </summary>
    public sealed class CachedPatchStatusDto
    {
        public required string Version { get; init; }
        public DateTime LastUsed { get; init; }
        public required string Status { get; init; }
    }

    [HttpGet("patches/")]
    [ProducesResponseType(typeof(IReadOnlyList<CachedPatchStatusDto>), 200)]
    public IActionResult GetCachedPatches()
    {
        // Each entry pairs a version string key with a DateTime of last use. The raw key is kept
        // for display, while the parsed form is used only to look up the status.
        var versionsWithUsage = _cDragonManager.GetCachedVersionsWithUsage();
        var versions = versionsWithUsage
            .Select(entry =>
            {
                StringVersion.TryParse(entry.Key, out var parsed);
                return new CachedPatchStatusDto
                {
                    Version = entry.Key,
                    LastUsed = entry.Value,
                    Status = _cDragonManager.GetVersionStatus(parsed).ToString()
                };
            })
            .ToList();
        return Ok(versions);
    }

    [HttpGet("patches/job")]
    [ProducesResponseType(typeof(AssetCacheJobSnapshotMessage), 200)]
    public IActionResult GetCacheJob() =>
        Ok(AssetCacheJobSnapshotMessage.FromSnapshot(_cDragonManager.GetJobSnapshot()));

    [HttpGet("patches/retention")]
    [ProducesResponseType(typeof(RetentionSettingsDto), 200)]
    public IActionResult GetPatchRetention()
    {
        return Ok(new RetentionSettingsDto()
        {
            RetentionDays = _cDragonConfig.PatchRetentionDays,
            FallbackRealm = _cDragonConfig.FallbackRealm
        });
    }

    /// <summary>
    /// Both properties are nullable so a PATCH can send just one of them; a missing one leaves its
    /// setting unchanged.
    /// </summary>
    public class RetentionSettingsDto
    {
        public int? RetentionDays { get; set; }
        public string? FallbackRealm { get; set; }
    }

    [HttpPatch("patches/retention")]
    public IActionResult SetPatchRetention([FromBody] RetentionSettingsDto retentionSettings)
    {
        if (retentionSettings.RetentionDays.HasValue)
        {
            // Zero is accepted and only negative values are refused. For example, -1 gives a 400
            // and nothing is changed, because the check runs before any assignment.
            if (retentionSettings.RetentionDays < 0)
                return BadRequest("Retention days cannot be negative.");

            _cDragonConfig.PatchRetentionDays = retentionSettings.RetentionDays.Value;
        }

        // A null or empty realm leaves the current fallback realm in place. On this path the
        // config object is updated in memory only, with no save call.
        if (!string.IsNullOrEmpty(retentionSettings.FallbackRealm))
        {
            _cDragonConfig.FallbackRealm = retentionSettings.FallbackRealm!;
        }
        

        return Ok();
    }

    [HttpPost("patches/realm/{realm}")]
    public async Task<IActionResult> CacheRealm(string realm)
    {
        try
        {
            // The realm path segment is passed through unparsed. A false result and a thrown
            // exception both end as a 400 with an RspErr message.
            var success = await _cDragonManager.EnsurePatchCachedAsync(realm, CacheJobTrigger.Manual);
            if (!success)
                return BadRequest(new RspErr<string>($"Realm {realm} could not be cached"));

            return Ok(new RspOk<string>($"Realm {realm} cached successfully"));
        }
        catch (Exception ex)
        {
            return BadRequest(new RspErr<string>(ex.Message));
        }
    }

    [HttpPost("patches/version/{version}")]
    public async Task<IActionResult> CacheVersion(string version)
    {
        // Unparseable strings and a parse that yields StringVersion.Zero are both rejected before
        // the manager is called.
        if (!StringVersion.TryParse(version, out var parsedVersion) ||
            parsedVersion == StringVersion.Zero)
        {
            return BadRequest(new RspErr<string>("Invalid version format"));
        }

        try
        {
            var success = await _cDragonManager.EnsurePatchCachedAsync(parsedVersion, CacheJobTrigger.Manual);
            if (!success)
                return BadRequest(new RspErr<string>($"Version {version} could not be cached"));

            return Ok(new RspOk<string>($"Version {version} cached successfully"));
        }
        catch (Exception ex)
        {
            return BadRequest(new RspErr<string>(ex.Message));
        }
    }

    [HttpDelete("patches/version/{version}")]
    public async Task<IActionResult> RemoveVersion(string version)
    {
        var cachedVersions = _cDragonManager.GetCachedVersionsWithUsage();
        // Counts the cache before removal and refuses when one or no versions remain, so a request
        // can never empty the cache completely.
        if (cachedVersions.Count <= 1)
        {
            return BadRequest(new RspErr<string>("Cannot remove the last cached version"));
        }

        try
        {
            await _cDragonManager.RemoveVersionAsync(version);
            return Ok(new RspOk<string>($"Version {version} removed successfully"));
        }
        catch (Exception ex)
        {
            return BadRequest(new RspErr<string>(ex.Message));
        }
    }

    [HttpPost("patches/cleanup")]
    public async Task<IActionResult> CleanupPatches()
    {
        try
        {
            // The verification call is awaited, but the reply is 202 Accepted with "scheduled", so
            // the client should not assume cleanup and repair have finished.
            await _cDragonManager.VerifyCacheAsync();
            return Accepted(new RspOk<string>("Cleanup and repair scheduled"));
        }
        catch (Exception ex)
        {
            return BadRequest(new RspErr<string>(ex.Message));
        }
    }

    #endregion
    
    #region Admin Elevation Endpoints

    [HttpGet("admin/is-elevated")]
    [ProducesResponseType(typeof(bool), 200)]
    public IActionResult IsRunningAsAdmin()
    {
        return Ok(AdminElevationHelper.IsRunningAsAdmin());
    }

    [HttpPost("admin/restart-elevated")]
    public IActionResult RestartAsAdmin()
    {
        _logger.LogInformation("Restart as admin requested");
        // Like the port change in SetApp, the restart runs on a background task after 500 ms so
        // the 200 can be sent first.
        Task.Run(() =>
        {
            Thread.Sleep(500); // Small delay to let response return
            AdminElevationHelper.RestartAsAdmin();
        });
        return Ok();
    }

    [HttpPost("admin/auto-elevate")]
    public IActionResult SetAutoRunAsAdmin([FromQuery] bool enabled)
    {
        // The AlwaysRunAsAdmin flag changes only when the helper reports success; on failure the
        // flag stays as it was and the client gets a 500. Nothing in this method saves the config
        // to disk.
        bool success;
        if (enabled)
        {
            success = AdminElevationHelper.EnableAutoRunAsAdmin();
            if (success)
            {
                _appConfig.AlwaysRunAsAdmin = true;
                _logger.LogInformation("Auto-run as admin enabled via scheduled task");
            }
        }
        else
        {
            success = AdminElevationHelper.DisableAutoRunAsAdmin();
            if (success)
            {
                _appConfig.AlwaysRunAsAdmin = false;
                _logger.LogInformation("Auto-run as admin disabled");
            }
        }

        if (!success)
            return StatusCode(500, "Failed to update auto-elevation setting");

        return Ok();
    }

    #endregion
}
