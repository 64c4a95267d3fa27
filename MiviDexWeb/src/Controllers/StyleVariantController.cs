/*
 * Serves style variants over HTTP: it lists custom and preset names for an identifier, reads,
 * saves, deletes, duplicates and checks a named variant, and reports load failures. Each action
 * first rejects blank route values with 400 before calling the manager, then turns a false or null
 * manager result into 404. Saving and duplicating share VariantNameExists, which matches names
 * case-insensitively against both the custom and preset lists. Duplicating reads the source, saves
 * it under the new name, then reads it back so the response shows what the manager stored.
 */
using MiviDex.Common.Style;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using MiviDex.Web.Utils;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/style/variants")]
[ControllerName("StyleVariant")]
public class StyleVariantController : Controller
{
    /// <summary>
    /// The controller keeps no other state, so every read and write goes through this one injected
    /// manager.
    /// </summary>
    private readonly StyleVariantManager? _styleVariantManager;

    public StyleVariantController(StyleVariantManager? styleVariantManager)
    {
        _styleVariantManager = styleVariantManager;
    }

    [HttpGet("failed")]
    [ProducesResponseType(typeof(IReadOnlyCollection<StyleVariantLoadFailure>), 200)]
    public IActionResult GetFailedVariants()
    {
        // Returns the manager's LoadFailures collection unchanged with 200, including when it is
        // empty.
        return Ok(_styleVariantManager.LoadFailures);
    }

    [HttpGet("{variantIdentifier}")]
    public IActionResult GetVariants(string variantIdentifier)
    {
        if (string.IsNullOrWhiteSpace(variantIdentifier))
        {
            return BadRequest("Variant identifier cannot be empty");
        }

        StyleVariantManager.StyleVariantNameData styleVariants =
            _styleVariantManager.GetStyleVariantNames(variantIdentifier);

        // Only both lists being empty gives 404, so an identifier with one preset and no custom
        // names still returns 200 with that data.
        if (!styleVariants.Custom.Any() && !styleVariants.Presets.Any())
        {
            return NotFound($"No style variants found for identifier '{variantIdentifier}'.");
        }

        return Ok(styleVariants);
    }

    [HttpGet("{variantIdentifier}/{variantName}")]
    public IActionResult GetVariantStyle(string variantIdentifier, string variantName)
    {
        if (string.IsNullOrWhiteSpace(variantIdentifier))
        {
            return BadRequest("Variant identifier cannot be empty");
        }

        if (string.IsNullOrWhiteSpace(variantName))
        {
            return BadRequest("Variant name cannot be empty");
        }

        // A false result means no variant matched both the identifier and the name, so the request
        // gets 404.
        if (!_styleVariantManager.TryGetStyleVariant(variantIdentifier, variantName, out var style))
        {
            return NotFound($"Style variant with identifier '{variantIdentifier}' and name '{variantName}' was not found.");
        }

        return Ok(style);
    }

    [HttpDelete("{variantIdentifier}/{variantName}")]
    public IActionResult DeleteVariant(string variantIdentifier, string variantName)
    {
        if (string.IsNullOrWhiteSpace(variantIdentifier))
        {
            return BadRequest("Variant identifier cannot be empty");
        }

        if (string.IsNullOrWhiteSpace(variantName))
        {
            return BadRequest("Variant name cannot be empty");
        }

        // The manager reports through its return value whether anything was removed, and false
        // becomes 404.
        if (!_styleVariantManager.DeleteStyleVariant(variantIdentifier, variantName))
        {
            return NotFound($"Style variant with identifier '{variantIdentifier}' and name '{variantName}' was not found.");
        }

        return Ok();
    }

    [HttpPut("{variantIdentifier}/{variantName}")]
    public IActionResult SaveVariant(string variantIdentifier, string variantName, [FromBody] dynamic styleVariant)
    {
        if (string.IsNullOrWhiteSpace(variantIdentifier))
        {
            return BadRequest("Variant identifier cannot be empty");
        }

        if (string.IsNullOrWhiteSpace(variantName))
        {
            return BadRequest("Variant name cannot be empty");
        }

        // The type is resolved before any name check, so an unknown identifier gets 404 rather
        // than a duplicate-name 400.
        var styleVariantType = _styleVariantManager.GetStyleVariantType(variantIdentifier);
        if (styleVariantType == null)
        {
            return NotFound($"Style variant with identifier '{variantIdentifier}' was not found.");
        }

        // Overwriting a custom variant is allowed but a preset name is not: with custom "Dark",
        // PUT "dark" proceeds; with only preset "Light", PUT "light" gives 400; a name in both
        // lists counts as custom and proceeds.
        if (VariantNameExists(variantIdentifier, variantName, out var existsInCustom) && !existsInCustom)
        {
            return BadRequest($"Style variant with identifier '{variantIdentifier}' and name '{variantName}' already exists.");
        }

        try
        {
            // The body stays dynamic and the manager validates it; its ArgumentException becomes
            // 400 with the message, while other exceptions propagate.
            _styleVariantManager.SaveStyleVariant(styleVariantType, variantName, styleVariant);
        }
        catch (ArgumentException ex)
        {
            return BadRequest(ex.Message);
        }

        return Ok();
    }

    [HttpPost("{variantIdentifier}/{variantName}/duplicate")]
    public IActionResult DuplicateVariant(string variantIdentifier, string variantName, [FromQuery] string? newName)
    {
        if (string.IsNullOrWhiteSpace(variantIdentifier))
        {
            return BadRequest("Variant identifier cannot be empty");
        }

        if (string.IsNullOrWhiteSpace(variantName))
        {
            return BadRequest("Variant name cannot be empty");
        }

        // newName comes from the query string, as in ?newName=Copy, and a missing value fails
        // here.
        if (string.IsNullOrWhiteSpace(newName))
        {
            return BadRequest("Variant name cannot be empty");
        }

        // Any match in either list rejects the request, so unlike SaveVariant a duplicate can
        // never overwrite an existing variant.
        if (VariantNameExists(variantIdentifier, newName, out _))
        {
            return BadRequest($"Style variant with identifier '{variantIdentifier}' and name '{newName}' already exists.");
        }

        // The source is loaded only after the new name passes, and a missing source gives 404
        // before anything is written.
        if (!_styleVariantManager.TryGetStyleVariant(variantIdentifier, variantName, out var styleVariant))
        {
            return NotFound($"Style variant with identifier '{variantIdentifier}' and name '{variantName}' was not found.");
        }

        // The copy is saved under the type resolved for the source's identifier, so it appears
        // beside the source in later name listings.
        var styleVariantType = _styleVariantManager.GetStyleVariantType(variantIdentifier);
        try
        {
            // Save the new variant
            _styleVariantManager.SaveStyleVariant(styleVariantType, newName, styleVariant);
        }
        catch (ArgumentException ex)
        {
            return BadRequest(ex.Message);
        }

        // Retrieve the new style
        if (!_styleVariantManager.TryGetStyleVariant(variantIdentifier, newName, out var newStyleVariant))
        {
            // This 404 names the new variant, and it can follow a save that threw no exception.
            return NotFound($"Style variant with identifier '{variantIdentifier}' and name '{newName}' was not found.");
        }

        return Ok(newStyleVariant);
    }

    [HttpGet("{variantIdentifier}/{variantName}/exists")]
    public IActionResult VariantExists(string variantIdentifier, string variantName)
    {
        if (string.IsNullOrWhiteSpace(variantIdentifier))
        {
            return BadRequest("Variant identifier cannot be empty");
        }

        if (string.IsNullOrWhiteSpace(variantName))
        {
            return BadRequest("Variant name cannot be empty");
        }

        // Both outcomes return 200 with a boolean body, so callers must read the body rather than
        // the status code.
        return Ok(_styleVariantManager.VariantExists(variantIdentifier, variantName));
    }

    /// <summary>
    /// Returns true when the name matches any custom or preset name, ignoring case. existsInCustom
    /// reports the custom match alone. A null list counts as no match.
    /// </summary>
    private bool VariantNameExists(string variantIdentifier, string variantName, out bool existsInCustom)
    {
        var styleNames = _styleVariantManager.GetStyleVariantNames(variantIdentifier);

        existsInCustom = styleNames.Custom?.Any(name =>
            string.Equals(name, variantName, StringComparison.OrdinalIgnoreCase)) ?? false;
        var existsInPresets = styleNames.Presets?.Any(name =>
            string.Equals(name, variantName, StringComparison.OrdinalIgnoreCase)) ?? false;

        return existsInCustom || existsInPresets;
    }
}
