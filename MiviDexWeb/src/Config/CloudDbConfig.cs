using System;
using MiviDex.Common.Config;

namespace MiviDex.Web.Config;

/// <summary>
/// Stored in the common app-data folder rather than per user.
/// </summary>
[ConfigFile(FileName = "CloudDb", Location = FileLocation.CommonAppDataFolder)]
[ConfigFileVersion("1.0")]
public class CloudDbConfig : IConfigFile
{
    public bool SyncOnLaunch { get; set; }
    public bool AutoBackup { get; set; }

    /// <summary>
    /// Hash of the last successfully uploaded DB blob.
    /// </summary>
    public string? LastBackupHash { get; set; }

    /// <summary>
    /// UTC ticks of the last successful upload. Null if no backup has happened yet.
    /// </summary>
    public long? LastBackupAtTicks { get; set; }

    /// <summary>
    /// Starts at zero and is never changed by this class.
    /// </summary>
    public int KnownVersionCount { get; set; }

    /// <summary>
    /// Version 1.0 has no migrations, so UpdateFileVersion has nothing to do.
    /// </summary>
    public Version FileVersion { get; set; } = new Version(1, 0);
    public void UpdateFileVersion(Version previous)
    {
    }
}
