/*
 * Exposes brush presets and telestrator settings over RPC by mapping between wire DTOs and the
 * injected BrushPresetsConfig and TelestratorConfig objects. Each public method first calls
 * RequireStrokes, so without the Strokes feature every call fails with 403 before any config is
 * read or changed. The setters compare incoming values with the stored config one section at a
 * time. They call the config's update methods only for sections that differ. Optional brush preset
 * numbers travel as negative sentinels, which ToDto and FromDto translate to and from nulls.
 */
using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Services;
using Farsight.Auth;

namespace MiviDex.Web.Rpc;

/// <summary>Serves the brush preset library, telestrator defaults, and pen/touch input
/// settings to the station frontend.</summary>
internal sealed class DrawingConfigRpcImpl(
    BrushPresetsConfig presetsConfig,
    TelestratorConfig telestratorConfig,
    IFeatureProvider featureProvider) : IDrawingConfigRpc
{
    public Task<BrushPresetListDto> GetBrushPresets()
    {
        RequireStrokes();
        // Each stored preset is mapped through ToDto, so absent optional values reach the client
        // as -1 sentinels.
        return Task.FromResult(new BrushPresetListDto
        {
            Presets = [.. presetsConfig.Presets.Select(ToDto)]
        });
    }

    public Task<BrushPresetDto> SaveBrushPreset(BrushPresetDto preset)
    {
        RequireStrokes();
        // Whitespace-only names count as missing and are rejected with 400 before anything is
        // converted or stored.
        if (string.IsNullOrWhiteSpace(preset.Name))
            throw new RpcException(400, "Preset name is required.");

        BrushPreset stored = FromDto(preset);
        // Whatever Id the client sent is overwritten: the Guid "N" format gives 32 hex digits and
        // the first 8 become the Id, so the client cannot choose the stored Id.
        stored.Id = Guid.NewGuid().ToString("N")[..8];
        presetsConfig.AddPreset(stored);
        // The stored object is converted back so the caller learns the generated Id.
        return Task.FromResult(ToDto(stored));
    }

    public Task<bool> DeleteBrushPreset(string id)
    {
        RequireStrokes();
        // The boolean result comes straight from DeletePreset; this method does no lookup of its
        // own.
        return Task.FromResult(presetsConfig.DeletePreset(id));
    }

    public async Task<bool> ApplyBrushPreset(string id)
    {
        RequireStrokes();

        // Lookup is an exact string match on Id, and the first matching preset wins.
        BrushPreset? preset = presetsConfig.Presets.Find(p => p.Id == id);
        // An unknown Id yields false instead of an error, so callers must check the result.
        if (preset == null)
            return false;

        // Awaited, so true is returned only after ApplyAsync completes without throwing.
        await BrushPresetApplier.ApplyAsync(preset);
        return true;
    }

    public Task<TelestratorDrawSettingsDto> GetTelestratorDrawSettings()
    {
        RequireStrokes();
        // Lists are copied with collection spreads, so the DTO gets its own list instances. Enum
        // values and the auto-activate bool are sent as ints.
        return Task.FromResult(new TelestratorDrawSettingsDto
        {
            Colors = [.. telestratorConfig.Colors],
            ThicknessPresets = [.. telestratorConfig.ThicknessPresets],
            VanishPresets = [.. telestratorConfig.VanishPresets],
            Hotkeys = [.. telestratorConfig.Hotkeys.Select(binding => new TelestratorHotkeyBindingDto
            {
                Action = (int)binding.Action,
                Hotkey = binding.Hotkey,
                HotkeyCode = binding.HotkeyCode,
                Modifiers = [.. binding.Modifiers],
            })],
            PresetHotkeys = [.. telestratorConfig.PresetHotkeys.Select(binding => new TelestratorPresetHotkeyBindingDto
            {
                PresetId = binding.PresetId,
                Hotkey = binding.Hotkey,
                HotkeyCode = binding.HotkeyCode,
                Modifiers = [.. binding.Modifiers],
            })],
            DefaultVanishTime = telestratorConfig.DefaultVanishTime,
            DefaultTimeMode = telestratorConfig.DefaultTimeMode,
            AutoActivateDrawingOnToolSelection = telestratorConfig.AutoActivateDrawingOnToolSelection
                ? (int)TelestratorAutoActivateDrawing.Enabled
                : (int)TelestratorAutoActivateDrawing.Disabled,
        });
    }

    public Task SetTelestratorDrawSettings(TelestratorDrawSettingsDto settings)
    {
        RequireStrokes();

        // Colors are compared in order, so a reordering counts as a change. An empty incoming list
        // replaces the stored one.
        if (!settings.Colors.SequenceEqual(telestratorConfig.Colors))
            telestratorConfig.UpdateColors(settings.Colors.ToList());

        if (!settings.ThicknessPresets.SequenceEqual(telestratorConfig.ThicknessPresets))
            telestratorConfig.UpdateThicknessPresets(settings.ThicknessPresets.ToList());

        // Unlike colors and thickness presets, an empty vanish preset list is ignored and the
        // stored presets stay as they are.
        if (settings.VanishPresets.Count > 0 && !settings.VanishPresets.SequenceEqual(telestratorConfig.VanishPresets))
            telestratorConfig.UpdateVanishPresets(settings.VanishPresets.ToList());

        // Both binding lists are built from the DTOs up front, so they can be compared with the
        // stored lists and passed unchanged to UpdateHotkeys.
        List<TelestratorHotkeyBinding> hotkeyBindings = settings.Hotkeys.Select(dto => new TelestratorHotkeyBinding
        {
            Action = (TelestratorHotkeyAction)dto.Action,
            Hotkey = dto.Hotkey,
            HotkeyCode = dto.HotkeyCode,
            Modifiers = dto.Modifiers.ToList(),
        }).ToList();

        List<TelestratorPresetHotkeyBinding> presetHotkeyBindings = settings.PresetHotkeys.Select(dto =>
            new TelestratorPresetHotkeyBinding
            {
                PresetId = dto.PresetId,
                Hotkey = dto.Hotkey,
                HotkeyCode = dto.HotkeyCode,
                Modifiers = dto.Modifiers.ToList(),
            }).ToList();

        // The two lists are saved together: if either the general or the preset bindings differ,
        // both incoming lists replace the stored ones in one UpdateHotkeys call. Action is
        // rendered as its int in string form so that SameBindings can use a string key for both
        // binding types.
        if (!SameBindings(hotkeyBindings, telestratorConfig.Hotkeys, binding => ((int)binding.Action).ToString()) ||
            !SameBindings(presetHotkeyBindings, telestratorConfig.PresetHotkeys, binding => binding.PresetId))
        {
            telestratorConfig.UpdateHotkeys(hotkeyBindings, presetHotkeyBindings);
        }

        // Time and mode are written as a pair whenever either one differs.
        if (settings.DefaultVanishTime != telestratorConfig.DefaultVanishTime ||
            settings.DefaultTimeMode != telestratorConfig.DefaultTimeMode)
        {
            telestratorConfig.UpdateDefaultVanishTime(settings.DefaultVanishTime, settings.DefaultTimeMode);
        }

        // Only the two known enum ints are honoured; any other int leaves the stored flag
        // untouched.
        if (settings.AutoActivateDrawingOnToolSelection is
            (int)TelestratorAutoActivateDrawing.Enabled or (int)TelestratorAutoActivateDrawing.Disabled)
        {
            bool enabled = settings.AutoActivateDrawingOnToolSelection == (int)TelestratorAutoActivateDrawing.Enabled;
            // The setter is called only when the decoded flag differs from the stored one.
            if (enabled != telestratorConfig.AutoActivateDrawingOnToolSelection)
                telestratorConfig.SetAutoActivateDrawingOnToolSelection(enabled);
        }

        // All the updates above are synchronous, so a completed task is returned.
        return Task.CompletedTask;
    }

    public Task<PenInputSettingsDto> GetPenInputSettings()
    {
        RequireStrokes();

        // Min scale and curve are read from the Resolved properties, while the flags are read
        // directly.
        return Task.FromResult(new PenInputSettingsDto
        {
            PenPressureEnabled = telestratorConfig.PenPressureEnabled,
            PenPressureMinScale = telestratorConfig.ResolvedPenPressureMinScale,
            PenPressureCurve =
            [
                .. telestratorConfig.ResolvedPenPressureCurve.Select(point => new PressureCurvePointDto
                {
                    X = point.X,
                    Y = point.Y,
                }),
            ],
            TouchPanEnabled = telestratorConfig.TouchPanEnabled,
            TouchPanWhileDrawingOff = telestratorConfig.TouchPanWhileDrawingOff,
            PenEraserEnabled = telestratorConfig.PenEraserEnabled,
            PenCursorHideEnabled = telestratorConfig.PenCursorHideEnabled,
            AnchorClickSelectEnabled = telestratorConfig.AnchorClickSelectEnabled,
            AnchorDoubleClickCameraLockEnabled = telestratorConfig.AnchorDoubleClickCameraLockEnabled,
        });
    }

    public Task SetPenInputSettings(PenInputSettingsDto settings)
    {
        RequireStrokes();

        // Unlike SetTelestratorDrawSettings, this passes every pen and touch value on without a
        // change check. The curve points are copied into new config point objects.
        telestratorConfig.UpdatePenTouchSettings(
            settings.PenPressureEnabled,
            settings.PenPressureMinScale,
            [.. settings.PenPressureCurve.Select(point => new TelestratorPressureCurvePoint
            {
                X = point.X,
                Y = point.Y,
            })],
            settings.TouchPanEnabled,
            settings.TouchPanWhileDrawingOff,
            settings.PenEraserEnabled,
            settings.PenCursorHideEnabled,
            settings.AnchorClickSelectEnabled,
            settings.AnchorDoubleClickCameraLockEnabled);

        // The apply task is returned rather than awaited, so the caller's await covers applying
        // the settings and any failure surfaces there.
        return TelestratorDefaultsInitializer.ApplyPenTouchSettingsAsync(telestratorConfig);
    }

    /// <summary>
    /// Compares the lists pair by pair in order, using payload as the type-specific key plus
    /// Hotkey, HotkeyCode and ordered Modifiers. The count check comes first because Zip stops at
    /// the shorter list: without it, incoming [A] against stored [A, B] would compare equal.
    /// </summary>
    private static bool SameBindings<T>(List<T> incoming, List<T> stored, Func<T, string> payload)
        where T : Common.Hotkey.HotkeyBinding =>
        incoming.Count == stored.Count
        && incoming.Zip(stored).All(pair =>
            payload(pair.First) == payload(pair.Second)
            && pair.First.Hotkey == pair.Second.Hotkey
            && pair.First.HotkeyCode == pair.Second.HotkeyCode
            && pair.First.Modifiers.SequenceEqual(pair.Second.Modifiers));

    private void RequireStrokes()
    {
        // Called first by every public method, so a missing feature stops the call before any
        // config access.
        if (!featureProvider.HasFeature(NordeTecIPC.LeagueBroadcast.Commands.Feature.Strokes))
            throw new RpcException(403, "Telestrator configuration requires the Strokes feature.");
    }

    /// <summary>
    /// Absent Width, VanishTime and FillOpacity become -1f. HasOutline becomes -1, 1 or 0 for null,
    /// true and false.
    /// </summary>
    internal static BrushPresetDto ToDto(BrushPreset preset) => new()
    {
        Id = preset.Id,
        Name = preset.Name,
        Color = preset.Color,
        Width = preset.Width ?? -1f,
        Layer = preset.Layer,
        StartTip = preset.StartTip,
        EndTip = preset.EndTip,
        LineStyle = preset.LineStyle,
        VanishTime = preset.VanishTime ?? -1f,
        TimeMode = preset.TimeMode,
        AreaMode = preset.AreaMode,
        HasOutline = preset.HasOutline switch { null => -1, true => 1, false => 0 },
        OutlineColor = preset.OutlineColor,
        FillColor = preset.FillColor,
        FillOpacity = preset.FillOpacity ?? -1f,
    };

    /// <summary>
    /// Reverses ToDto for HasOutline: a value below 0 becomes null and exactly 1 becomes true. Any
    /// other non-negative value, such as 2, becomes false.
    /// </summary>
    private static BrushPreset FromDto(BrushPresetDto dto) => new()
    {
        Id = dto.Id,
        Name = dto.Name,
        Color = dto.Color,
        Width = Optional(dto.Width),
        Layer = dto.Layer,
        StartTip = dto.StartTip,
        EndTip = dto.EndTip,
        LineStyle = dto.LineStyle,
        VanishTime = Optional(dto.VanishTime),
        TimeMode = dto.TimeMode,
        AreaMode = dto.AreaMode,
        HasOutline = dto.HasOutline >= 0 ? dto.HasOutline == 1 : null,
        OutlineColor = dto.OutlineColor,
        FillColor = dto.FillColor,
        FillOpacity = Optional(dto.FillOpacity),
    };

    /// <summary>
    /// Any negative value, not just -1, maps to null, and zero is kept as a real value. Example:
    /// -0.5 gives null, 0 gives 0.
    /// </summary>
    private static float? Optional(float value) => value < 0f ? null : value;
}
