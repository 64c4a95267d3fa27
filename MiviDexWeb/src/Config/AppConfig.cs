/*
 * Holds the application settings as a JSON-mapped object: each setting has a backing field with a
 * default, and a property whose setter stores the value and raises PropertyChanged so listeners
 * can react. Property names in the JSON come from the JsonPropertyName attributes rather than the
 * C# names. UpdateFileVersion restores defaults for settings according to which version thresholds
 * a given prior version falls at or below. It writes the backing fields directly, so those resets
 * raise no change events.
 */
using System.Collections.Generic;
using System.ComponentModel;
using MiviDex.Common;
using MiviDex.Common.Config;
using MiviDex.Common.JsonConverters;
using Serilog.Events;
using System.Text.Json.Serialization;


namespace MiviDex.Web.Config;

/// <summary>
/// The version string here and the FileVersion default are both 1.7, so the two stay in step when
/// the schema changes.
/// </summary>
[ConfigFile(FileName = "App")]
[ConfigFileVersion("1.7")]
public class AppConfig : IConfigFile, INotifyPropertyChanged
{
    private bool _alwaysRunAsAdmin;
    private bool _windowResizeable = true; // Default to true unless set otherwise
    [JsonPropertyName("windowResizeable")]
    public bool WindowResizeable
    {
        get => _windowResizeable;
        set
        {
            // Only this setter skips unchanged values; every other setter raises PropertyChanged
            // even when the same value is assigned again.
            if (_windowResizeable == value)
                return;
            _windowResizeable = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowResizeable)));
        }
    }
    /// <summary>
    /// Starts as System, which is also the value UpdateFileVersion restores for versions at or
    /// below 1.0.
    /// </summary>
    public AppTheme _appTheme = AppTheme.System;
    /// <summary>
    /// The cast is needed because the field is an int while the default comes from
    /// WebAppGlobals.DefaultPort.
    /// </summary>
    private int _port = (int)WebAppGlobals.DefaultPort; // Default port, can be overridden
    private LogEventLevel _logLevel = LogEventLevel.Information;
    private int _logsToKeep = 10;
    private string _appLocale = "en-US";
    private StringVersion _lastSkippedVersion = MiviDex.Common.StringVersion.Zero;
    /// <summary>
    /// The value is in milliseconds, so the default of 5000 is five seconds.
    /// </summary>
    private float _telemetryUpdateRateInMilliseconds = 5000;
    private bool _toggleMockingAutomaticallyOnStyleEditorOpen = true;
    private bool _sceneSystemEnabled = true;
    private string _releaseChannel = "stable";
    private bool _hotkeysEnabled = true;
    /// <summary>
    /// Starts as an empty list rather than null, and the setter keeps it non-null.
    /// </summary>
    private List<string> _dismissedAdvisories = new();
    /// <summary>
    /// An empty string is the default and also what a null assignment becomes.
    /// </summary>
    private string _advisoryFeedUrl = System.String.Empty;
    [JsonPropertyName("port")]
    public int Port
    {
        get => _port;
        set
        {
            _port = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Port)));
        }
    }


    /// <summary>
    /// Serialized through LogLevelToIntJsonConverter instead of the serializer's default enum
    /// handling.
    /// </summary>
    [JsonPropertyName("loggingLevel")]
    [JsonConverter(typeof(LogLevelToIntJsonConverter))]
    public LogEventLevel LogLevel
    {
        get => _logLevel;
        set
        {
            _logLevel = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LogLevel)));
        }
    }

    [JsonPropertyName("appLocale")]
    public string AppLocale
    {
        get => _appLocale;
        set
        {
            _appLocale = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AppLocale)));
        }
    }

    [JsonPropertyName("logsToKeep")]
    public int LogsToKeep
    {
        get => _logsToKeep;
        set
        {
            _logsToKeep = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LogsToKeep)));
        }
    }
    [JsonPropertyName("lastSkippedVersion")]
    public StringVersion LastSkippedVersion
    {
        get => _lastSkippedVersion;
        set
        {
            _lastSkippedVersion = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LastSkippedVersion)));
        }
    }
    [JsonPropertyName("telemetryUpdateRateInMs")]
    public float TelemetryUpdateRateInMilliseconds
    {
        get => _telemetryUpdateRateInMilliseconds;
        set
        {
            _telemetryUpdateRateInMilliseconds = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TelemetryUpdateRateInMilliseconds)));
        }
    }
    [JsonPropertyName("toggleMockingAutomaticallyOnStyleEditorOpen")]
    public bool ToggleMockingAutomaticallyOnStyleEditorOpen
    {
        get => _toggleMockingAutomaticallyOnStyleEditorOpen;
        set
        {
            _toggleMockingAutomaticallyOnStyleEditorOpen = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToggleMockingAutomaticallyOnStyleEditorOpen)));
        }
    }

    [JsonPropertyName("appTheme")]
    public AppTheme AppTheme
    {
        get => _appTheme;
        set
        {
            _appTheme = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AppTheme)));
        }
    }
    /// <summary>
    /// Has no JsonPropertyName attribute and raises no PropertyChanged event, unlike the settings
    /// around it.
    /// </summary>
    public System.Version FileVersion { get; set; } = new System.Version(1, 7); // Default version

    [JsonPropertyName("alwaysRunAsAdmin")]
    public bool AlwaysRunAsAdmin
    {
        get => _alwaysRunAsAdmin;
        set
        {
            _alwaysRunAsAdmin = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AlwaysRunAsAdmin)));
        }
    }
    [JsonPropertyName("sceneSystemEnabled")]
    public bool SceneSystemEnabled
    {
        get => _sceneSystemEnabled;
        set
        {
            _sceneSystemEnabled = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SceneSystemEnabled)));
        }
    }

    [JsonPropertyName("hotkeysEnabled")]
    public bool HotkeysEnabled
    {
        get => _hotkeysEnabled;
        set
        {
            _hotkeysEnabled = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HotkeysEnabled)));
        }
    }

    /// <summary>
    /// Release channel for the auto-updater.
    /// </summary>
    [JsonPropertyName("releaseChannel")]
    public string ReleaseChannel
    {
        get => _releaseChannel;
        set
        {
            _releaseChannel = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ReleaseChannel)));
        }
    }

    /// <summary>
    /// List of advisory IDs that the user has chosen to dismiss permanently.
    /// </summary>
    [JsonPropertyName("dismissedAdvisories")]
    public List<string> DismissedAdvisories {
        get => _dismissedAdvisories;
        set
        {
            // A null from deserialization or a caller is replaced with an empty list, so readers
            // can enumerate it without a null check.
            _dismissedAdvisories = value ?? new();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DismissedAdvisories)));
        }
    }

    /// <summary>
    /// URL of the advisory feed JSON file.
    /// </summary>
    [JsonPropertyName("advisoryFeedUrl")]
    public string AdvisoryFeedUrl {
        get => _advisoryFeedUrl;
        set
        {
            // Null is stored as an empty string, so the getter never returns null.
            _advisoryFeedUrl = value ?? System.String.Empty;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AdvisoryFeedUrl)));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Each check is independent, so an older version triggers every reset from its threshold
    /// upward. For example, 1.3 skips the 1.0, 1.1 and 1.2 blocks. It matches 1.4, 1.5 and 1.6,
    /// which re-enables the scene system, sets the channel to stable, clears dismissed advisories
    /// and empties the feed URL. Version 1.0 triggers all six blocks. A version of 1.7 or above
    /// changes nothing.
    /// </summary>
    public void UpdateFileVersion(System.Version previous)
    {
        if (previous <= new System.Version(1, 0))
        {
            _appTheme = AppTheme.System;
        }

        if (previous <= new System.Version(1, 1))
        {
            _port = (int)WebAppGlobals.DefaultPort;
        }

        if (previous <= new System.Version(1, 2))
        {
            _alwaysRunAsAdmin = false;
        }

        // No block covers 1.3 on its own, so a 1.3 version is first handled here.
        if (previous <= new System.Version(1, 4))
        {
            _sceneSystemEnabled = true;
        }

        if (previous <= new System.Version(1, 5))
        {
            _releaseChannel = "stable";
        }

        // Both advisory settings are reset together. Any dismissals loaded with a pre-1.7 version
        // are dropped.
        if (previous <= new System.Version(1, 6))
        {
            _dismissedAdvisories = new();
            _advisoryFeedUrl = System.String.Empty;
        }
    }
}
