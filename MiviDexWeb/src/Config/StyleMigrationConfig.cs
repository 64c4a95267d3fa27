using System.Collections.Generic;
using System;
using MiviDex.Common.Config;

namespace MiviDex.Web.Config;

/// <summary>
/// Tracks state for the legacy style migration path.
/// </summary>
[ConfigFile(FileName = "StyleMigration", Location = FileLocation.AppData, Compression = ConfigFileCompression.Deflate)]
[ConfigFileVersion("1.0")]
public class StyleMigrationConfig : IConfigFile
{
    public Version FileVersion { get; set; } = new Version(1, 0);
    public void UpdateFileVersion(Version previous) { }

    /// <summary>
    /// Set of legacy style JSON filenames that have already been migrated.
    /// </summary>
    public HashSet<string> PropagatedVariants { get; set; } = new();
}
