namespace MiviDex.Web.Services;

/// <summary>
/// What one agent run may do through the script AI's MCP endpoint, and the scene it works on.
/// ScriptWorkspacePaths maps a script id to its review draft file.
/// </summary>
public sealed class ScriptAiMcpSession
{
    public required string SceneName { get; init; }
    public bool ReadScene { get; init; }
    public bool ReadAssets { get; init; }
    public bool ReadConsole { get; init; }
    public bool WriteScripts { get; init; }
    public bool WriteEntities { get; init; }
    public bool WriteComponents { get; init; }
    public bool SaveScene { get; init; }
    public IReadOnlyDictionary<string, string> ScriptWorkspacePaths { get; init; } = new Dictionary<string, string>();
}
