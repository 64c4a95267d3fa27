namespace MiviDex.Common.Config;

/// <summary>
/// The wire numbers of the "activate drawing when a tool is selected" switch.
/// </summary>
public enum TelestratorAutoActivateDrawing
{
    Disabled = 0,
    Enabled = 1,
}
