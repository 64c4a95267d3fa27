/*
 * Describes a fullscreen postgame transition overlay as one nested transition settings object plus
 * a file version. UpdateFileVersion replaces both with the values of a freshly constructed default
 * instance whenever the given version differs from the stored one. Any version mismatch therefore
 * drops saved transition settings rather than migrating them.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Config;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;


[StyleVariant(OutDir = "postgame", MinimumFeature = Feature.LOAD_PREVIEW_ONLY, TypeIdentifier = "PostGameTransition", Category = "Fullscreen Overlays", Format = StyleVariantFormat.React, Uri = "/")]
[ConfigFileVersion("1.0")]
public class CombinedViewStyle : IStyleVariant
{
    public CombinedViewTransitionStyle Transition { get; set; }
    public Version FileVersion { get; set; } = new Version(1, 0);
    public void UpdateFileVersion(Version previous)
    {
        // Version's != compares values, so passing 1.0 against a stored 1.0 keeps the settings. A
        // null previous also counts as different and triggers the reset.
        if (previous != FileVersion)
        {
            var defaultValues = new CombinedViewStyle();
            this.Transition = defaultValues.Transition;
            this.FileVersion = defaultValues.FileVersion;
        }
    }
    
    public CombinedViewStyle()
    {
        this.Transition = new CombinedViewTransitionStyle();
    }
    
    public CombinedViewStyle(CombinedViewTransitionStyle transition)
    {
        this.Transition = transition;
    }
}

public class CombinedViewTransitionStyle
{
    public CombinedViewTransitionType Type { get; set; }
    public int DurationMs { get; set; }

    [AssetPath(StyleAssetType.VIDEO)]
    public string StingerUrl { get; set; }
    public int StingerSwapTimeMs { get; set; }

    /// <summary>
    /// Defaults are a fade lasting 500 ms, no stinger video, and a stinger swap at 250 ms.
    /// </summary>
    public CombinedViewTransitionStyle()
    {
        Type = CombinedViewTransitionType.Fade;
        DurationMs = 500;
        StingerUrl = "";
        StingerSwapTimeMs = 250;
    }
    
    public CombinedViewTransitionStyle(CombinedViewTransitionType type, int durationMs, string stingerUrl, int stingerSwapTimeMs)
    {
        this.Type = type;
        this.DurationMs = durationMs;
        this.StingerUrl = stingerUrl;
        this.StingerSwapTimeMs = stingerSwapTimeMs;
    }
} 
