using System.Drawing;
using Farsight;
using NordeTecIPC.LeagueBroadcast.Common;

namespace MiviDex.Common.Config;

/// <summary>
/// Pushes a saved brush preset onto the game's drawing tool. Only the values the preset holds are
/// sent; a null value leaves that property as the tool has it. Nothing is sent while the game is
/// not connected. A malformed colour or an unknown enum name throws.
/// </summary>
public static class BrushPresetApplier
{
    public static async Task ApplyAsync(BrushPreset preset)
    {
        if (!LeagueDrawingConnector.IsConnected) return;

        if (preset.Color != null)
            await LeagueDrawingConnector.SetDrawingColorAsync(ParseColor(preset.Color));
        if (preset.Width is { } width)
            await LeagueDrawingConnector.SetDrawingThicknessAsync(width);
        if (preset.Layer != null)
            await LeagueDrawingConnector.SetDrawingLayerAsync(Enum.Parse<StrokeLayer>(preset.Layer, true));
        if (preset.StartTip != null)
            await LeagueDrawingConnector.SetDrawingStartTip(Enum.Parse<StrokeTipStyle>(preset.StartTip, true));
        if (preset.EndTip != null)
            await LeagueDrawingConnector.SetDrawingEndTip(Enum.Parse<StrokeTipStyle>(preset.EndTip, true));
        if (preset.LineStyle != null)
            await LeagueDrawingConnector.SetDrawingLineStyleAsync(Enum.Parse<StrokeLineStyle>(preset.LineStyle, true));
        if (preset.VanishTime is { } vanishTime)
            await LeagueDrawingConnector.SetDrawingVanishTimeAsync(vanishTime);
        if (preset.TimeMode != null)
            await LeagueDrawingConnector.SetDrawingTimeModeAsync(Enum.Parse<StrokeTimeMode>(preset.TimeMode, true));
        // The area mode names the shape tool an area brush draws with.
        if (preset.AreaMode != null)
            await LeagueDrawingConnector.SetDrawingToolAsync(Enum.Parse<StrokeTool>(preset.AreaMode, true));
        if (preset.HasOutline is { } hasOutline)
            await LeagueDrawingConnector.SetDrawingHasOutlineAsync(hasOutline);
        if (preset.FillColor != null)
        {
            var fill = ParseColor(preset.FillColor);
            // The opacity (0..1) replaces the fill colour's own alpha.
            if (preset.FillOpacity is { } opacity)
                fill = Color.FromArgb((int)Math.Round(Math.Clamp(opacity, 0f, 1f) * 255), fill);
            await LeagueDrawingConnector.SetDrawingFillColorAsync(fill);
        }
    }

    /// <summary>
    /// "#RRGGBB" (opaque) or "#RRGGBBAA".
    /// </summary>
    private static Color ParseColor(string colorHex)
    {
        var hex = colorHex.StartsWith('#') ? colorHex[1..] : colorHex;
        if (hex.Length == 6)
            hex += "FF";
        if (hex.Length != 8)
            throw new FormatException("Invalid color format. Expected #RRGGBBAA with 8 hex characters.");
        var rgba = Convert.ToUInt32(hex, 16);
        return Color.FromArgb((int)(rgba & 0xFF), (int)(rgba >> 24), (int)((rgba >> 16) & 0xFF), (int)((rgba >> 8) & 0xFF));
    }
}
