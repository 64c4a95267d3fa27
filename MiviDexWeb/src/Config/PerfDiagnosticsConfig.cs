/*
 * Holds the on/off switches for performance diagnostics and their export, both on by default, in a
 * config file at version 1.0.
 */
using System;
using MiviDex.Common.Config;

namespace MiviDex.Web.Config;

[ConfigFile("perf-diagnostics")]
[ConfigFileVersion("1.0")]
public class PerfDiagnosticsConfig : IConfigFile
{
    public Version FileVersion { get; set; } = new Version(1, 0);
    public void UpdateFileVersion(Version previous) { }

    public bool Enabled { get; set; } = true;
    public bool ExportEnabled { get; set; } = true;
}
