using MiviDex.Common.Config;
using MiviDex.Common.JsonConverters;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Text.Json;

namespace MiviDex.Web.Services;

/// <summary>
/// Provides font management capabilities.
/// </summary>
/// <param name="logger">The logger.</param>
public class FontManager(
    ILogger<FontManager> logger) : IHostedService
{
    /// <summary>
    /// The Google Fonts catalogue address (with the API key); a run or a test may point it elsewhere.
    /// </summary>
    public static string GoogleFontsApi { get; set; } = "https://www.googleapis.com/webfonts/v1/webfonts?key=YOUR_GOOGLE_FONTS_API_KEY";

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    public record FontFamilies(
        IEnumerable<string> Google,
        IEnumerable<string> Local,
        IEnumerable<string> Browser);

    private Dictionary<string, FontData> GoogleFonts = [];
    private readonly Dictionary<string, FontData> LocalFonts = [];
    private readonly ILogger<FontManager> _logger = logger;

    /// <summary>
    /// The browser set is fixed and is never checked against installed fonts.
    /// </summary>
    private static readonly List<string> WEB_SAFE_FONTS =
        ["Arial", "Arial Black", "Comic Sans MS", "Courier New", "Georgia",
         "Impact", "Lucida Console", "Lucida Sans Unicode", "Palatino Linotype", "Tahoma",
         "Times New Roman", "Trebuchet MS", "Verdana"];

    /// <summary>
    /// Occurs when the set of available fonts changes, e.g. after the Google Fonts catalogue is loaded
    /// or after a new font is uploaded.
    /// </summary>
    public event EventHandler<IEnumerable<string>>? FontsChanged;

    /// <inheritdoc />
    public Task StartAsync(CancellationToken cancellationToken)
    {
        LoadLocalFonts();
        // This call is not awaited, so startup finishes before the catalogue arrives. Google fonts
        // appear later, through FontsChanged, or stay empty if the request fails.
        UpdateGoogleFonts(cancellationToken);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    private async Task UpdateGoogleFonts(CancellationToken ct)
    {
        _logger.LogDebug("Loading Google Fonts");

        // When the five-minute timeout expires, HttpClient throws TaskCanceledException, which the
        // catch below logs.
        using var httpClient = new HttpClient(new HttpClientHandler())
        {
            Timeout = TimeSpan.FromMinutes(5),
            DefaultRequestHeaders = { Accept = { MediaTypeWithQualityHeaderValue.Parse("application/json") } }
        };

        httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:132.0) Gecko/20100101 Firefox/132.0");

        try
        {
            var response = await httpClient.GetAsync(GoogleFontsApi, ct);
            // On a non-success status, the previous catalogue stays in place and no event is
            // raised.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("Failed to load Google Fonts");
                return;
            }

            string jsonResponse = await response.Content.ReadAsStringAsync(ct);

            // A null body or null Items yields an empty catalogue, and FontsChanged still fires
            // with zero keys.
            var fonts = JsonSerializer.Deserialize<GoogleFontResponse>(jsonResponse, JsonSerializerOptionsExtensions.Default)?.Items ?? [];

            // The whole dictionary is replaced rather than merged, which is why this field is not
            // readonly. Readers holding the old Keys keep seeing the old set.
            GoogleFonts = fonts.ToDictionary(f => f.Family);
            _logger.LogInformation("Loaded {Count} Google Fonts", GoogleFonts.Count);

            FontsChanged?.Invoke(this, GoogleFonts.Keys);
        }
        catch (TaskCanceledException ex)
        {
            _logger.LogWarning(ex, "Failed to load Google Fonts");
        }
    }

    /// <summary>
    /// Loads all font files from the hosted fonts folder defined in ConfigUtils.
    /// Skips fonts already registered and logs any failures.
    /// </summary>
    private void LoadLocalFonts()
    {
        var folder = ConfigUtils.HostedFontPath;

        // A missing folder returns early without raising FontsChanged.
        if (!Directory.Exists(folder))
            return;

        var fontFiles = Directory.GetFiles(folder);

        foreach (var fontFile in fontFiles)
        {
            try
            {
                _logger.LogTrace("Loading local font from file: {FontFilePath}", fontFile);
                AddFontFromFile(fontFile, false);
            }
            catch (ArgumentException e)
            {
                _logger.LogWarning("Font already exists: {FontFilePath} ({Message})", fontFile, e.Message);
            }
            catch (FontLoadException e)
            {
                _logger.LogWarning(e, "Failed to load local font from file: {FontFilePath}", fontFile);
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Unexpected error loading local font from file: {FontFilePath}", fontFile);
            }
        }

        // This fires even when no file loaded, passing an empty set.
        FontsChanged?.Invoke(this, LocalFonts.Keys);
        _logger.LogInformation("Loaded {Count} Local Fonts", LocalFonts.Count);
    }

    /// <summary>
    /// Reads the font family name from a TTF/OTF file using GDI+ (System.Drawing).
    /// </summary>
    private string ReadFontFamilyName(string fontFilePath)
    {
        try
        {
            using var pfc = new PrivateFontCollection();
            pfc.AddFontFile(fontFilePath);

            if (pfc.Families.Length == 0)
                throw new FontLoadException("Font file contains no families: " + fontFilePath);

            // Only the first family is used, even if the file holds several.
            var name = pfc.Families[0].Name;
            if (string.IsNullOrWhiteSpace(name))
                throw new FontLoadException("Failed to read font family name from: " + fontFilePath);

            return name;
        }
        catch (FontLoadException)
        {
            // Rethrown as is so that its own messages are not wrapped a second time by the general
            // catch.
            throw;
        }
        catch (Exception ex)
        {
            throw new FontLoadException(
                "GDI+ failed to read font file '" + fontFilePath + "': " + ex.Message,
                ex);
        }
    }

    /// <summary>
    /// Optionally copies a font file into the hosted fonts folder, parses it to extract its family name,
    /// and registers it as a local font.
    /// </summary>
    /// <param name="fontFilePath">Absolute path to the font file on disk.</param>
    /// <param name="copy">Whether to copy the file into the hosted fonts folder.</param>
    /// <returns>The populated FontData record.</returns>
    /// <exception cref="FontLoadException">
    ///   The file could not be parsed, or the copy failed.
    /// </exception>
    /// <exception cref="ArgumentException">
    ///   A font with the same family name is already registered.
    /// </exception>
    public FontData AddFontFromFile(string fontFilePath, bool copy = true)
    {
        var family = ReadFontFamilyName(fontFilePath);

        var fileName = Path.GetFileName(fontFilePath);
        var destPath = Path.Combine(ConfigUtils.HostedFontPath, fileName);

        if (copy)
        {
            try
            {
                // An existing file with the same name in the hosted folder is replaced.
                File.Copy(fontFilePath, destPath, overwrite: true);
            }
            catch (IOException ex)
            {
                throw new FontLoadException(
                    "Failed to copy font file to hosted folder: " + ex.Message, ex);
            }
        }

        var fontData = new FontData
        {
            Family = family,
            Variants = ["regular"],
            Files = new Dictionary<string, string>
            {
                { "regular", ConfigUtils.RelativeHostedFontPath + "/" + fileName }
            },
            Category = "local",
            Kind = "local",
            Menu = ConfigUtils.RelativeHostedFontPath + "/" + fileName
        };

        // A duplicate family throws ArgumentException, which LoadLocalFonts logs as "already
        // exists". When copy is true, the file has already been copied at this point even if
        // registration is rejected.
        if (LocalFonts.ContainsKey(family))
            throw new ArgumentException("Font already exists: " + family);

        if (!LocalFonts.TryAdd(family, fontData))
            throw new ArgumentException("Font already exists or could not be added: " + family);

        return fontData;
    }

    /// <summary>
    /// Decodes a base64-encoded TTF/OTF file received from a browser upload, writes it
    /// into the hosted fonts folder, parses its family name, and registers it.
    /// If a font with the same file name or family name already exists, it is overwritten.
    /// </summary>
    /// <param name="base64FontData">The base64-encoded font file bytes, as transmitted by the browser.</param>
    /// <returns>The populated FontData record.</returns>
    /// <exception cref="FontLoadException">
    ///   The payload could not be decoded, parsed, or persisted to disk.
    /// </exception>
    public FontData AddFont(string base64FontData)
    {
        byte[] data;
        try
        {
            data = Convert.FromBase64String(base64FontData);
        }
        catch (FormatException ex)
        {
            throw new FontLoadException("Font upload payload was not valid base64. The upload may have been truncated.", ex);
        }

        // Valid base64 can decode to zero bytes, so an empty payload is rejected before anything
        // touches the disk.
        if (data.Length == 0)
            throw new FontLoadException("Font upload payload was empty.");

        var folder = ConfigUtils.HostedFontPath;
        // The folder is created on first upload. The call does nothing if the folder already
        // exists.
        Directory.CreateDirectory(folder);

        // Write to a temporary file so that a parse failure (corrupt/unsupported file) never
        // leaves a stray font on disk.
        var tempPath = Path.Combine(folder, $"_upload_{Guid.NewGuid():N}.ttf");

        string family;
        try
        {
            try
            {
                File.WriteAllBytes(tempPath, data);
            }
            catch (Exception ex)
            {
                throw new FontLoadException("Failed to write uploaded font to disk: " + ex.Message, ex);
            }

            family = ReadFontFamilyName(tempPath);
        }
        catch
        {
            TryDeleteFile(tempPath);
            throw;
        }

        // Name the persisted file after the family so it is predictable and collision-resistant.
        var fileName = SanitizeFileName(family) + ".ttf";
        var destPath = Path.Combine(folder, fileName);

        try
        {
            // Remove any previously-uploaded font with the same family name so the new copy
            // fully replaces it (makes re-uploads idempotent).
            if (File.Exists(destPath))
            {
                try
                {
                    File.Delete(destPath);
                }
                catch (IOException ex)
                {
                    throw new FontLoadException(
                        $"Cannot replace existing font file '{fileName}': the file is in use. Restart League Broadcast and try again.", ex);
                }
            }

            // The temp file lives in the same folder, so this is a rename. The destination was
            // deleted just before because File.Move without overwrite throws if the target exists.
            File.Move(tempPath, destPath);
        }
        catch (FontLoadException)
        {
            TryDeleteFile(tempPath);
            throw;
        }
        catch (Exception ex)
        {
            TryDeleteFile(tempPath);
            throw new FontLoadException("Failed to persist uploaded font '" + family + "': " + ex.Message, ex);
        }

        var fontData = new FontData
        {
            Family = family,
            Variants = ["regular"],
            Files = new Dictionary<string, string>
            {
                { "regular", ConfigUtils.RelativeHostedFontPath + "/" + fileName }
            },
            Category = "local",
            Kind = "local",
            Menu = ConfigUtils.RelativeHostedFontPath + "/" + fileName
        };

        // This must be read before the assignment below, which always succeeds and would make
        // every upload look like a replacement.
        var wasNew = !LocalFonts.ContainsKey(family);

        // Overwrite any existing registration of the same family name.
        LocalFonts[family] = fontData;

        if (wasNew)
            _logger.LogInformation("Registered uploaded font '{FontName}' ({Size} bytes)", family, data.Length);
        else
            _logger.LogInformation("Replaced existing uploaded font '{FontName}' ({Size} bytes)", family, data.Length);

        // This event carries only the uploaded family. The load paths pass the whole key set of
        // their source.
        FontsChanged?.Invoke(this, [family]);

        return fontData;
    }

    /// <summary>
    /// Returns the <see cref="FontData"/> for the given font family name,
    /// or <c>null</c> if the font has not been registered.
    /// </summary>
    public FontData? GetFont(string fontFamily)
    {
        // Google fonts are checked first, so a local font with the same family name as a Google
        // font is never returned here.
        if (GoogleFonts.TryGetValue(fontFamily, out var gfont))
            return gfont;

        if (LocalFonts.TryGetValue(fontFamily, out var lfont))
            return lfont;

        return null;
    }

    /// <summary>
    /// Gets all font family names grouped by source.
    /// </summary>
    public FontFamilies GetFontFamilies()
    {
        // Keys are live views of the dictionaries, so later uploads show up in a result already
        // returned.
        return new FontFamilies(GoogleFonts.Keys, LocalFonts.Keys, WEB_SAFE_FONTS);
    }

    private void TryDeleteFile(string path)
    {
        try
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Failed to delete temp font file: {Path}", path);
        }
    }

    private static string SanitizeFileName(string name)
    {
        var invalid = Path.GetInvalidFileNameChars();
        Span<char> buffer = stackalloc char[name.Length];
        var length = 0;
        foreach (var c in name)
        {
            buffer[length++] = Array.IndexOf(invalid, c) >= 0 ? '_' : c;
        }
        // For example, on a platform where '/' is invalid, "A/B. " becomes "A_B. ", then "A_B."
        // after Trim, then "A_B". Trailing dots are stripped because Windows drops them from file
        // names.
        var sanitized = new string(buffer[..length]).Trim().TrimEnd('.');
        if (string.IsNullOrEmpty(sanitized))
            sanitized = "font_" + Math.Abs(name.GetHashCode()).ToString("X8");
        return sanitized;
    }
}
