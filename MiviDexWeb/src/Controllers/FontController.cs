/*
 * Serves the HTTP endpoints under api/fonts for listing font families, uploading a font and
 * fetching one font by family name. An upload accepts either a data URL or raw base64, strips
 * everything up to the first "base64," marker and passes the rest to FontManager.AddFont. A
 * FontLoadException becomes a 400 and any other exception a 500, both with a JSON object that
 * holds a message.
 */
using System;
using MiviDex.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/fonts/")]
public class FontController : Controller
{
    public record AddFontInput
    {
        /// <summary>
        /// Defaults to empty, so a body without a font property is caught by the whitespace check.
        /// </summary>
        public string Font { get; init; } = "";
    }

    private readonly ILogger<FontController> _logger;
    private readonly FontManager _fontManager;

    public FontController(ILogger<FontController> logger, FontManager fontManager)
    {
        _logger = logger;
        _fontManager = fontManager;
    }

    [HttpGet]
    public IActionResult GetAvailableFontFamilies()
    {
        return Ok(_fontManager.GetFontFamilies());
    }

    /// <summary>
    /// The limit is 50 × 1024 × 1024 bytes of request body; because base64 grows data by 4/3, the
    /// largest font that fits decodes to about 37.5 MB.
    /// </summary>
    [HttpPut]
    [RequestSizeLimit(52428800)] // 50 MB
    [RequestFormLimits(MultipartBodyLengthLimit = 52428800, ValueLengthLimit = 52428800)]
    public IActionResult AddFont([FromBody] AddFontInput input)
    {
        if (string.IsNullOrWhiteSpace(input.Font))
        {
            return BadRequest("Font payload was empty.");
        }

        // The frontend sends a data URL ("data:<mime>;base64,<data>"). Accept both that
        // and raw base64 so the endpoint is resilient to either.
        var payload = input.Font;
        var dataUrlMarker = "base64,";
        // The search is ordinal and finds the first marker. Raw base64 contains no comma, so it
        // can never match and is passed on unchanged.
        var markerIndex = payload.IndexOf(dataUrlMarker, StringComparison.Ordinal);
        if (markerIndex >= 0)
        {
            // Example: "data:font/ttf;base64,AAEA" has the marker at index 14, so the payload
            // becomes "AAEA".
            payload = payload.Substring(markerIndex + dataUrlMarker.Length);
        }

        try
        {
            var fontData = _fontManager.AddFont(payload);
            _logger.LogInformation("Added font '{Family}'", fontData.Family);
            return Ok(fontData);
        }
        catch (FontLoadException ex)
        {
            _logger.LogWarning(ex, "Failed to add uploaded font");
            // A font the manager refuses is a client error, so its message is returned as
            // {"message": ...} with 400.
            return BadRequest(new { message = ex.Message });
        }
        catch (Exception ex)
        {
            // Includes FormatException from invalid base64.
            _logger.LogError(ex, "Unexpected error adding uploaded font");
            return StatusCode(500, new { message = "Unexpected error adding font: " + ex.Message });
        }
    }

    [HttpGet("{family}")]
    [ProducesResponseType(404)]
    [ProducesResponseType(typeof(FontData), 200)]
    public IActionResult GetFont([FromRoute] string family)
    {
        // https://stackoverflow.com/questions/694430/how-to-pass-a-space-in-the-parameters-of-an-asp-net-mvc-view
        family = family.Replace('+', ' ');

        // After the replace a request for "Open+Sans" looks up "Open Sans".
        _logger.LogTrace("Getting font {family}", family);

        var fontData = _fontManager.GetFont(family);

        // An unknown family gives null from the manager and is answered with 404.
        if (fontData == null)
        {
            return NotFound();
        }

        return Ok(fontData);
    }
}
