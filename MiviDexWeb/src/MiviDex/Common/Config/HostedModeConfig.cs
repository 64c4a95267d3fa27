using System.Text.Json.Serialization;

namespace MiviDex.Common.Config;

/// <summary>
/// Hosted-workspace state kept across restarts: the active workspace, the focused match and the
/// marker of an unfinished import. Each Set/Clear writes the file at once, and throws when the
/// write fails.
/// </summary>
[ConfigFile(FileName = "HostedMode")]
[ConfigFileVersion("1.0")]
public class HostedModeConfig : IConfigFile
{
    private readonly object _sync = new();

    public Version FileVersion { get; set; } = new(1, 0);

    public string? ActiveWorkspaceId { get; set; }

    public uint? FocusedMatchId { get; set; }

    public HostedPendingImport? PendingImport { get; set; }

    /// <summary>
    /// True while a hosted workspace is active.
    /// </summary>
    [JsonIgnore]
    public bool HostedWorkspaceActive => !string.IsNullOrEmpty(ActiveWorkspaceId);

    public void UpdateFileVersion(Version previous)
    {
    }

    public void SetActiveWorkspace(string? workspaceId)
    {
        lock (_sync)
        {
            ActiveWorkspaceId = workspaceId;
            ConfigUtils.SaveConfig(this);
        }
    }

    public void SetFocusedMatch(uint? matchId)
    {
        lock (_sync)
        {
            FocusedMatchId = matchId;
            ConfigUtils.SaveConfig(this);
        }
    }

    public void SetPendingImport(string workspaceId, string importRunId, string fileName)
    {
        lock (_sync)
        {
            PendingImport = new HostedPendingImport { WorkspaceId = workspaceId, ImportRunId = importRunId, FileName = fileName };
            ConfigUtils.SaveConfig(this);
        }
    }

    public void ClearPendingImport()
    {
        lock (_sync)
        {
            PendingImport = null;
            ConfigUtils.SaveConfig(this);
        }
    }
}
