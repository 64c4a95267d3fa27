namespace MiviDex.Common.Config;

/// <summary>
/// Marks a hosted-workspace import that was started and not yet finished: the workspace, the
/// import run id (hash of the workspace and the imported database) and the imported file's name.
/// </summary>
public class HostedPendingImport
{
    public string WorkspaceId { get; set; } = "";
    public string ImportRunId { get; set; } = "";
    public string FileName { get; set; } = "";
}
