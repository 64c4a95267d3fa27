using MiviDex.Common.Config;

namespace MiviDex.Common.Api.Cinematics;

/// <summary>
/// The fonts cinematic text can use: the scene library's font folder, seeded with the fonts the
/// program already keeps (the hosted font folder) so text props can use them without a manual copy.
/// </summary>
public static class CinematicFontDefaults
{
    private static readonly string[] FontExtensions = [".ttf", ".otf", ".woff", ".woff2"];

    /// <summary>The folder EnsureSeeded last seeded; null before the scene library starts.</summary>
    public static string? FontDirectory { get; private set; }

    /// <summary>
    /// Creates the folder and copies in each kept font it does not hold yet; a font already there
    /// (the user's own copy) is left as it is.
    /// </summary>
    public static void EnsureSeeded(string fontDirectory)
    {
        Directory.CreateDirectory(fontDirectory);
        FontDirectory = fontDirectory;
        if (!Directory.Exists(ConfigUtils.HostedFontPath))
            return;

        foreach (var source in Directory.EnumerateFiles(ConfigUtils.HostedFontPath).Where(IsFontFile))
        {
            var target = Path.Combine(fontDirectory, Path.GetFileName(source));
            if (!File.Exists(target))
                File.Copy(source, target);
        }
    }

    /// <summary>The font files of the seeded folder, by file name without extension, in name order.</summary>
    public static List<string> ListFonts()
    {
        if (FontDirectory is null || !Directory.Exists(FontDirectory))
            return [];
        return Directory.EnumerateFiles(FontDirectory)
            .Where(IsFontFile)
            .Select(Path.GetFileNameWithoutExtension)
            .OfType<string>()
            .Order(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    private static bool IsFontFile(string path) =>
        FontExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
}
