/*
 * Carries a scene name, seven read, write and save flags, and a concurrent map of string keys to
 * script workspace paths.
 */
using System.Collections.Concurrent;

namespace MiviDex.Web.Services;

/// <summary>
/// Copies made with a with-expression share the same dictionary instance, so entries added through
/// one copy appear in all of them.
/// </summary>
internal sealed record ScriptAiMcpSession(
    string SceneName,
    bool ReadScene,
    bool ReadAssets,
    bool ReadConsole,
    bool WriteScripts,
    bool WriteEntities,
    bool WriteComponents,
    bool SaveScene,
    ConcurrentDictionary<string, string> ScriptWorkspacePaths);
