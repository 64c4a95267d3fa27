using System.Text;
using MiviDex.Common.Config;
using MiviDex.Common.Style.Set;

namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// Keeps the registered custom overlays in customoverlays.json and tells listeners (the UI
/// socket, the /custom middleware, the dev server manager) after every change.
/// </summary>
public class CustomOverlayManager(CustomOverlaysConfig config)
{
    /// <summary>Raised with the whole list after an overlay is added, changed or removed.</summary>
    public static event EventHandler<CustomOverlayChangedEventArgs>? CustomOverlayChanged;

    /// <summary>Folder that holds the overlays the program owns (imported packages).</summary>
    public static string PackagesPath => Path.Combine(ConfigUtils.DataPath, "CustomOverlays");

    private readonly Lock _lock = new();
    private readonly CustomOverlaysConfig _config = config;

    public List<CustomOverlay> GetAll()
    {
        lock (_lock)
        {
            return [.. _config.Overlays];
        }
    }

    public CustomOverlay? GetById(Guid id)
    {
        lock (_lock)
        {
            return _config.Overlays.FirstOrDefault(o => o.Id == id);
        }
    }

    public CustomOverlay? GetBySlug(string slug)
    {
        lock (_lock)
        {
            return _config.Overlays.FirstOrDefault(o => string.Equals(o.Slug, slug, StringComparison.OrdinalIgnoreCase));
        }
    }

    public CustomOverlay Add(string name, CustomOverlayMode mode, string? sourcePath, string? devScript, string? description,
        SetPhaseType? phase, string? version, bool isManagedPackage, int previewWidth, int previewHeight)
    {
        CustomOverlay overlay;
        lock (_lock)
        {
            overlay = new CustomOverlay
            {
                Name = name.Trim(),
                Slug = UniqueSlug(name, null),
                Mode = mode,
                SourcePath = sourcePath ?? "",
                DevScript = string.IsNullOrWhiteSpace(devScript) ? "dev" : devScript,
                Description = description,
                Phase = phase,
                Version = string.IsNullOrWhiteSpace(version) ? "1.0.0" : version,
                IsManagedPackage = isManagedPackage,
                PreviewWidth = previewWidth,
                PreviewHeight = previewHeight
            };
            _config.Overlays.Add(overlay);
        }
        SaveAndNotify();
        return overlay;
    }

    /// <summary>
    /// Changes the fields given (null keeps a field); the phase changes only when phaseSet is
    /// true, so a phase can be cleared. A new name gives a new slug.
    /// </summary>
    public bool Update(Guid id, string? name, string? description, string? sourcePath, string? devScript,
        SetPhaseType? phase, bool phaseSet, string? version, int? previewWidth, int? previewHeight)
    {
        lock (_lock)
        {
            var overlay = _config.Overlays.FirstOrDefault(o => o.Id == id);
            if (overlay == null)
                return false;
            if (name != null && name.Trim() != overlay.Name)
            {
                overlay.Name = name.Trim();
                overlay.Slug = UniqueSlug(name, id);
            }
            if (description != null) overlay.Description = description;
            if (sourcePath != null) overlay.SourcePath = sourcePath;
            if (devScript != null) overlay.DevScript = devScript;
            if (phaseSet) overlay.Phase = phase;
            if (version != null) overlay.Version = version;
            if (previewWidth != null) overlay.PreviewWidth = previewWidth.Value;
            if (previewHeight != null) overlay.PreviewHeight = previewHeight.Value;
            overlay.UpdatedAtUtc = DateTime.UtcNow;
        }
        SaveAndNotify();
        return true;
    }

    public bool Remove(Guid id)
    {
        lock (_lock)
        {
            if (_config.Overlays.RemoveAll(o => o.Id == id) == 0)
                return false;
        }
        SaveAndNotify();
        return true;
    }

    public bool SetCloudId(Guid id, string? cloudId)
    {
        lock (_lock)
        {
            var overlay = _config.Overlays.FirstOrDefault(o => o.Id == id);
            if (overlay == null)
                return false;
            overlay.CloudId = cloudId;
        }
        SaveAndNotify();
        return true;
    }

    private void SaveAndNotify()
    {
        List<CustomOverlay> snapshot;
        lock (_lock)
        {
            ConfigUtils.SaveConfig(_config);
            snapshot = [.. _config.Overlays];
        }
        CustomOverlayChanged?.Invoke(this, new CustomOverlayChangedEventArgs(snapshot));
    }

    /// <summary>
    /// Lowercase letters and digits of the name joined by dashes, with -2, -3, ... added when
    /// another overlay holds it already.
    /// </summary>
    private string UniqueSlug(string name, Guid? ownId)
    {
        var builder = new StringBuilder();
        foreach (var c in name.Trim().ToLowerInvariant())
        {
            if (char.IsAsciiLetterOrDigit(c))
                builder.Append(c);
            else if (builder.Length > 0 && builder[^1] != '-')
                builder.Append('-');
        }
        var baseSlug = builder.ToString().Trim('-');
        if (baseSlug.Length == 0)
            baseSlug = "overlay";
        var slug = baseSlug;
        for (var n = 2; _config.Overlays.Any(o => o.Id != ownId && string.Equals(o.Slug, slug, StringComparison.OrdinalIgnoreCase)); n++)
            slug = $"{baseSlug}-{n}";
        return slug;
    }
}
