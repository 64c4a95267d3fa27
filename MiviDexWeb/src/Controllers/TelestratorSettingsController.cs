/*
 * Serves the telestrator drawing settings under api/drawing/settings, and only when the drawing
 * feature is enabled. The GET action copies the current values of the injected TelestratorConfig
 * into one DTO. Each PUT passes its body straight to one Update method on that config and answers
 * 200 with no body. The config is where the values live, so this controller checks nothing itself.
 */
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Config;
using Microsoft.AspNetCore.Mvc;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/drawing/settings")]
[RequiresFeature(Feature.TelestratorDrawing)]
public class TelestratorSettingsController : Controller
{
    private readonly TelestratorConfig _config;

    public TelestratorSettingsController(TelestratorConfig config)
    {
        _config = config;
    }

    [HttpGet]
    [ProducesResponseType(typeof(TelestratorConfigDto), 200)]
    public IActionResult GetConfig()
    {
        // The DTO is built from the config on every request, so the response shows the values as
        // they are at that moment.
        return Ok(new TelestratorConfigDto
        {
            Colors = _config.Colors,
            ThicknessPresets = _config.ThicknessPresets,
            Hotkeys = _config.Hotkeys,
            PresetHotkeys = _config.PresetHotkeys,
            DefaultVanishTime = _config.DefaultVanishTime,
            DefaultTimeMode = _config.DefaultTimeMode,
            AutoActivateDrawingOnToolSelection = _config.AutoActivateDrawingOnToolSelection
        });
    }

    [HttpPut("colors")]
    [ProducesResponseType(200)]
    public IActionResult UpdateColors([FromBody] List<string> colors)
    {
        _config.UpdateColors(colors);
        return Ok();
    }

    [HttpPut("thickness-presets")]
    [ProducesResponseType(200)]
    public IActionResult UpdateThicknessPresets([FromBody] List<string> presets)
    {
        _config.UpdateThicknessPresets(presets);
        return Ok();
    }

    [HttpPut("hotkeys")]
    [ProducesResponseType(200)]
    public IActionResult UpdateHotkeys([FromBody] TelestratorHotkeysUpdateDto dto)
    {
        // Both binding lists arrive in one body and go to one call. If the body leaves a list out,
        // the DTO initializer supplies an empty list rather than null.
        _config.UpdateHotkeys(dto.Hotkeys, dto.PresetHotkeys);
        return Ok();
    }

    [HttpPut("vanish-settings")]
    [ProducesResponseType(200)]
    public IActionResult UpdateVanishSettings([FromBody] TelestratorVanishDto dto)
    {
        // Vanish time and time mode are always updated together.
        _config.UpdateDefaultVanishTime(dto.VanishTime, dto.TimeMode);
        return Ok();
    }
}

/// <summary>
/// TimeMode falls back to "wallClock" when the request body leaves it out.
/// </summary>
public class TelestratorVanishDto
{
    public float VanishTime { get; set; }
    public string TimeMode { get; set; } = "wallClock";
}

public class TelestratorConfigDto
{
    public List<string> Colors { get; set; } = new();
    public List<string> ThicknessPresets { get; set; } = new();
    public List<TelestratorHotkeyBinding> Hotkeys { get; set; } = new();
    public List<TelestratorPresetHotkeyBinding> PresetHotkeys { get; set; } = new();
    public float DefaultVanishTime { get; set; }
    public string DefaultTimeMode { get; set; } = "wallClock";
    public bool AutoActivateDrawingOnToolSelection { get; set; }
}

/// <summary>
/// This is the body for the hotkeys PUT. It bundles both binding lists so that they are sent as a
/// pair.
/// </summary>
public class TelestratorHotkeysUpdateDto
{
    public List<TelestratorHotkeyBinding> Hotkeys { get; set; } = new();
    public List<TelestratorPresetHotkeyBinding> PresetHotkeys { get; set; } = new();
}
