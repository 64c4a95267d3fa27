using System;
using System.Collections.Generic;
using MiviDex.Common.Config;

namespace MiviDex.Web.Config;

/// <summary>
/// Per-element League UI hide policies. Overrides are keyed on the element key; anything not listed
/// defaults to <see cref="LeagueUiElementMode.Auto"/>.
/// </summary>
[ConfigFile(FileName = "LeagueUi")]
[ConfigFileVersion("1.0")]
public class LeagueUiConfig : IConfigFile
{
    public bool AutoHideEnabled { get; set; } = true;

    /// <summary>
    /// Backing field. Always holds a dictionary with the same OrdinalIgnoreCase comparer used for
    /// the lookups in <see cref="GetMode"/>.
    /// </summary>
    private Dictionary<string, LeagueUiElementMode> _overrides = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The setter copies the value into a new OrdinalIgnoreCase dictionary. A deserialized or
    /// caller-built dictionary may use another comparer, so this keeps key lookups
    /// case-insensitive. A null value gives an empty map.
    /// </summary>
    public Dictionary<string, LeagueUiElementMode> Overrides
    {
        get => _overrides;
        set => _overrides = value is null
            ? new Dictionary<string, LeagueUiElementMode>(StringComparer.OrdinalIgnoreCase)
            : new Dictionary<string, LeagueUiElementMode>(value, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A key with no override returns Auto. Lookups ignore case, so "Minimap" and "minimap" match
    /// the same entry.
    /// </summary>
    public LeagueUiElementMode GetMode(string elementKey)
        => _overrides.TryGetValue(elementKey, out var mode) ? mode : LeagueUiElementMode.Auto;

    public Version FileVersion { get; set; } = new Version(1, 0);
    public void UpdateFileVersion(Version previous)
    {
    }
}
