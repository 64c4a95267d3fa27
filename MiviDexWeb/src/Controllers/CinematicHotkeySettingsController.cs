/*
 * Exposes cinematic hotkey settings held in CinematicHotkeyConfig, using
 * CinematicHotkeySettingsDto as the shape for both reading and replacing them. It also records the
 * selected cinematic id and starts playback of a random group through CinematicHotkeyHandler.
 */
using MiviDex.Common.Config;
using MiviDex.Web.Services;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/cinematics/hotkeys")]
public class CinematicHotkeySettingsController : Controller
{
    private CinematicHotkeyConfig _config;
    private CinematicHotkeyHandler _hotkeyHandler;

    public CinematicHotkeySettingsController(CinematicHotkeyConfig config, CinematicHotkeyHandler hotkeyHandler)
    {
        _config = config;
        _hotkeyHandler = hotkeyHandler;
    }

    [HttpGet]
    [ProducesResponseType(typeof(CinematicHotkeySettingsDto), StatusCodes.Status200OK)]
    public IActionResult Get()
    {
        return Ok(new CinematicHotkeySettingsDto
        {
            HotkeysEnabled = _config.HotkeysEnabled,
            Hotkeys = _config.Hotkeys,
            SequenceHotkeys = _config.SequenceHotkeys,
            RandomGroups = _config.RandomGroups,
            RandomRecentHistorySize = _config.RandomRecentHistorySize
        });
    }

    [HttpPut]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public IActionResult Update([FromBody] CinematicHotkeySettingsDto dto)
    {
        // The bindings, groups and history size are written first, then the enabled flag in a
        // separate call. Fields left out of the JSON body keep the DTO defaults (true, empty
        // lists, 3) and are passed on as those values.
        _config.UpdateHotkeys(dto.Hotkeys, dto.SequenceHotkeys, dto.RandomGroups, dto.RandomRecentHistorySize);
        _config.SetHotkeysEnabled(dto.HotkeysEnabled);
        return Ok();
    }

    [HttpPost("random-groups/{groupId}/play")]
    [ProducesResponseType(typeof(PlayedRandomCinematicDto), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> PlayRandomGroup(string groupId)
    {
        // A null id from the handler means nothing was played and is reported as 404; otherwise
        // the picked id is returned.
        var cinematicId = await _hotkeyHandler.PlayRandomGroupAsync(groupId);
        if (cinematicId != null)
        {
            return Ok(new PlayedRandomCinematicDto
            {
                CinematicId = cinematicId
            });
        }
        return NotFound();
    }

    [HttpPost("selected-cinematic")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public IActionResult SetSelectedCinematic([FromBody] SelectedCinematicDto dto)
    {
        // CinematicId may be null and is passed to the config unchanged.
        _config.SetSelectedCinematic(dto.CinematicId);
        return Ok();
    }
}

/// <summary>
/// Serves as both the GET response and the PUT body. The property initializers supply the values
/// for anything a request body omits.
/// </summary>
public class CinematicHotkeySettingsDto
{
    public bool HotkeysEnabled { get; set; } = true;
    public List<CinematicActionHotkeyBinding> Hotkeys { get; set; } = new();
    public List<CinematicSequenceHotkeyBinding> SequenceHotkeys { get; set; } = new();
    public List<CinematicRandomGroup> RandomGroups { get; set; } = new();
    public int RandomRecentHistorySize { get; set; } = 3;
}

public class PlayedRandomCinematicDto
{
    /// <summary>Id of the cinematic that was picked and played.</summary>
    public string CinematicId { get; set; } = string.Empty;
}

public class SelectedCinematicDto
{
    /// <summary>Id of the currently selected cinematic, or null if none is selected.</summary>
    public string? CinematicId { get; set; }
}
