/*
 * Settings for a script agent and for a separate code-completion endpoint, kept in a config file
 * at version 1.0. Both features start disabled. When the agent is on, by default it may read the
 * scene, assets and console, but it may not write scripts, entities or components or save the
 * scene until those switches are set.
 */
using System;
using MiviDex.Common.Config;

namespace MiviDex.Web.Config;

[ConfigFile(FileName = "script_ai")]
[ConfigFileVersion("1.0")]
public sealed class ScriptAiConfig : ConfigFile
{
    public bool AgentEnabled { get; set; }
    public string AgentProvider { get; set; } = "codex";
    public string AgentExecutable { get; set; } = "codex";
    public string AgentModel { get; set; } = "";
    /// <summary>
    /// Given in seconds; the default of 300 is five minutes.
    /// </summary>
    public int AgentTimeoutSeconds { get; set; } = 300;
    public bool AgentReadScene { get; set; } = true;
    public bool AgentReadAssets { get; set; } = true;
    public bool AgentReadConsole { get; set; } = true;
    public bool AgentWriteScripts { get; set; }
    public bool AgentWriteEntities { get; set; }
    public bool AgentWriteComponents { get; set; }
    public bool AgentSaveScene { get; set; }

    public bool CompletionEnabled { get; set; }
    public string CompletionEndpoint { get; set; } = "http://127.0.0.1:11434";
    public string CompletionModel { get; set; } = "qwen2.5-coder:1.5b-base";

    public override void UpdateFileVersion(Version previous)
    {
    }
}
