/*
 * Exposes three hotkey bindings of the mirror sync configuration over HTTP: resync at the route
 * root, camera peek at camera-peek and camera follow toggle at camera-toggle. Each GET returns the
 * binding currently held by the injected MirrorSyncConfig, and each PUT hands the request body to
 * that config's matching update method. Reads and writes therefore go through that one config
 * object, and every PUT answers an empty 200.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Hotkey;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/mirrorsync/hotkey")]
public class MirrorSyncHotkeySettingsController : Controller
{
    private MirrorSyncConfig _config;

    public MirrorSyncHotkeySettingsController(MirrorSyncConfig config)
    {
        _config = config;
    }

    [HttpGet]
    [ProducesResponseType(typeof(HotkeyBinding), 200)]
    public IActionResult Get()
    {
        return Ok(_config.ResyncHotkey);
    }

    [HttpPut]
    [ProducesResponseType(200)]
    public IActionResult Update([FromBody] HotkeyBinding binding)
    {
        // The binding is passed through unchanged, and the 200 is returned whenever this call
        // returns without throwing.
        _config.UpdateResyncHotkey(binding);
        return Ok();
    }

    [HttpGet("camera-peek")]
    [ProducesResponseType(typeof(HotkeyBinding), 200)]
    public IActionResult GetCameraPeek()
    {
        return Ok(_config.CameraPeekHotkey);
    }

    [HttpPut("camera-peek")]
    [ProducesResponseType(200)]
    public IActionResult UpdateCameraPeek([FromBody] HotkeyBinding binding)
    {
        _config.UpdateCameraPeekHotkey(binding);
        return Ok();
    }

    [HttpGet("camera-toggle")]
    [ProducesResponseType(typeof(HotkeyBinding), 200)]
    public IActionResult GetCameraToggle()
    {
        return Ok(_config.CameraToggleFollowHotkey);
    }

    [HttpPut("camera-toggle")]
    [ProducesResponseType(200)]
    public IActionResult UpdateCameraToggle([FromBody] HotkeyBinding binding)
    {
        _config.UpdateCameraToggleFollowHotkey(binding);
        return Ok();
    }
}
