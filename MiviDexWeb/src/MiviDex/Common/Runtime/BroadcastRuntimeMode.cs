namespace MiviDex.Common.Runtime;

/// <summary>
/// What the running program is doing: broadcasting, authoring a scene in the editor, or idle.
/// </summary>
public enum BroadcastRuntimeMode
{
    Broadcast,
    Authoring,
    Inactive
}
