/*
 * Serves HTTP endpoints that list, create, update, delete and apply brush presets, all gated by
 * the RequiresFeature attribute for Feature.UnifiedDrawing. Storage and lookup go through the
 * injected BrushPresetsConfig. Applying a preset finds it by Id in the config's Presets list and
 * hands it to BrushPresetApplier.ApplyAsync.
 */
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Config;
using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/drawing/presets")]
[RequiresFeature(Feature.UnifiedDrawing)]
public class BrushPresetsController : Controller
{
    private BrushPresetsConfig _config;

    public BrushPresetsController(BrushPresetsConfig config)
    {
        _config = config;
    }

    /// <summary>
    /// Gets all saved brush presets.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(typeof(List<BrushPreset>), StatusCodes.Status200OK)]
    public IActionResult GetPresets()
    {
        return Ok(_config.Presets);
    }

    /// <summary>
    /// Saves a new brush preset.
    /// </summary>
    [HttpPost]
    [ProducesResponseType(typeof(BrushPreset), StatusCodes.Status201Created)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public IActionResult SavePreset([FromBody] BrushPreset preset)
    {
        if (string.IsNullOrWhiteSpace(preset.Name))
            return BadRequest("Preset name is required.");
        // Any Id sent in the body is overwritten with the first 8 of the 32 hex digits of a fresh
        // GUID formatted without hyphens.
        preset.Id = Guid.NewGuid().ToString("N")[..8];
        _config.AddPreset(preset);
        // The Location value is a relative path built from the newly assigned Id, and the response
        // body echoes the stored preset.
        return Created($"api/drawing/presets/{preset.Id}", preset);
    }

    /// <summary>
    /// Updates an existing brush preset.
    /// </summary>
    [HttpPut("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public IActionResult UpdatePreset(string id, [FromBody] BrushPreset preset)
    {
        // UpdatePreset returns false when the config reports no preset with this id, which becomes
        // a 404.
        if (!_config.UpdatePreset(id, preset))
            return NotFound();
        return Ok();
    }

    /// <summary>
    /// Deletes a brush preset.
    /// </summary>
    [HttpDelete("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public IActionResult DeletePreset(string id)
    {
        if (!_config.DeletePreset(id))
            return NotFound();
        return Ok();
    }

    /// <summary>
    /// Applies a saved brush preset.
    /// </summary>
    [HttpPost("{id}/apply")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> ApplyPreset(string id)
    {
        // Find returns the first preset whose Id equals the route id with ordinal string equality,
        // or null, which becomes a 404.
        var preset = _config.Presets.Find(p => p.Id == id);
        if (preset == null)
            return NotFound();
        // Exceptions from ApplyAsync are not caught in this method.
        await BrushPresetApplier.ApplyAsync(preset);
        return Ok();
    }
}
