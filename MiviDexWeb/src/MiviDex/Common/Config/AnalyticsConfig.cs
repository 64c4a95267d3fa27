namespace MiviDex.Common.Config;

/// <summary>
/// The analytics consent switch (on unless the user opts out) and the telemetry ingest address.
/// Host is empty unless set, and then no telemetry is sent anywhere.
/// </summary>
[ConfigFile(FileName = "Analytics")]
[ConfigFileVersion("1.0")]
public class AnalyticsConfig : IConfigFile
{
    public Version FileVersion { get; set; } = new(1, 0);

    public bool Enabled { get; set; } = true;

    public string Host { get; set; } = "";

    public void UpdateFileVersion(Version previous)
    {
    }
}
