using System.Collections.Concurrent;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.Json;
using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Web.Config;
using MiviDex.Web.Rpc;

namespace MiviDex.Web.Services;

/// <summary>
/// The scene editor's script assistant: its settings, inline completion through the Ollama model
/// server, and agent runs. An agent run starts the configured agent program in a review workspace
/// that holds the given scripts as files; the program reaches the scene through the MCP endpoint
/// (/api/script-ai/mcp) with a bearer token that is valid for that run only. What the program
/// changed in the workspace files comes back as the run's changes.
/// </summary>
public sealed class ScriptAiService(ScriptAiConfig config, ManagedOllamaRuntime ollama, ILogger<ScriptAiService> logger)
{
    /// <summary>
    /// Indented only so that the mcp.json written into the workspace is readable.
    /// </summary>
    private static readonly JsonSerializerOptions s_json = new() { WriteIndented = true };

    private readonly object _settingsLock = new();
    /// <summary>
    /// Jobs are keyed by job id and stay in this dictionary after they finish.
    /// </summary>
    private readonly ConcurrentDictionary<string, AgentJob> _jobs = new();
    /// <summary>
    /// Keyed by bearer token; an entry lives only while its agent run lasts.
    /// </summary>
    private readonly ConcurrentDictionary<string, ScriptAiMcpSession> _sessions = new();

    public ScriptAiSettingsDto GetSettings()
    {
        lock (_settingsLock)
        {
            return new ScriptAiSettingsDto
            {
                AgentEnabled = config.AgentEnabled,
                AgentProvider = config.AgentProvider,
                AgentExecutable = config.AgentExecutable,
                AgentModel = config.AgentModel,
                AgentTimeoutSeconds = config.AgentTimeoutSeconds,
                AgentReadScene = config.AgentReadScene,
                AgentReadAssets = config.AgentReadAssets,
                AgentReadConsole = config.AgentReadConsole,
                AgentWriteScripts = config.AgentWriteScripts,
                AgentWriteEntities = config.AgentWriteEntities,
                AgentWriteComponents = config.AgentWriteComponents,
                AgentSaveScene = config.AgentSaveScene,
                CompletionEnabled = config.CompletionEnabled,
                CompletionEndpoint = config.CompletionEndpoint,
                CompletionModel = config.CompletionModel
            };
        }
    }

    public ScriptAiSettingsDto UpdateSettings(ScriptAiSettingsDto settings)
    {
        // Checked before anything is stored; a timeout of zero would cancel every run at once
        // through CancelAfter.
        if (settings.AgentTimeoutSeconds <= 0)
            throw RpcException.BadRequest("The agent timeout must be at least one second.");
        lock (_settingsLock)
        {
            config.AgentEnabled = settings.AgentEnabled;
            config.AgentProvider = settings.AgentProvider;
            config.AgentExecutable = settings.AgentExecutable;
            config.AgentModel = settings.AgentModel;
            config.AgentTimeoutSeconds = settings.AgentTimeoutSeconds;
            config.AgentReadScene = settings.AgentReadScene;
            config.AgentReadAssets = settings.AgentReadAssets;
            config.AgentReadConsole = settings.AgentReadConsole;
            config.AgentWriteScripts = settings.AgentWriteScripts;
            config.AgentWriteEntities = settings.AgentWriteEntities;
            config.AgentWriteComponents = settings.AgentWriteComponents;
            config.AgentSaveScene = settings.AgentSaveScene;
            config.CompletionEnabled = settings.CompletionEnabled;
            config.CompletionEndpoint = settings.CompletionEndpoint;
            config.CompletionModel = settings.CompletionModel;
            // Saved while the lock is held, so a concurrent update cannot mix its fields into this
            // save.
            ConfigUtils.SaveConfig(config);
        }
        return GetSettings();
    }

    public async Task<ScriptAiHealthDto> CheckHealthAsync(CancellationToken cancellationToken = default)
    {
        // Works on a snapshot, so an update made meanwhile is not half seen.
        var settings = GetSettings();
        var health = new ScriptAiHealthDto();
        health.Agent = !settings.AgentEnabled
            ? Part(false, "The script agent is turned off.")
            : ResolveExecutable(settings.AgentExecutable) is null
                ? Part(false, $"'{settings.AgentExecutable}' was not found.")
                : Part(true, "Ready");

        if (!settings.CompletionEnabled)
        {
            health.Completion = Part(false, "Script completion is turned off.");
        }
        else
        {
            // Null means no server answered, which is reported apart from a missing model.
            var models = await ollama.GetModelsAsync(settings.CompletionEndpoint, cancellationToken);
            health.Completion = models is null
                ? Part(false, $"No model server answers at {settings.CompletionEndpoint}.")
                : !models.Contains(settings.CompletionModel)
                    ? Part(false, $"The model '{settings.CompletionModel}' is not installed.")
                    : Part(true, "Ready");
        }

        return health;
    }

    public async Task<string> CompleteAsync(string prefix, string suffix, CancellationToken cancellationToken = default)
    {
        var settings = GetSettings();
        if (!settings.CompletionEnabled)
            throw RpcException.Conflict("Script completion is turned off.");
        return await ollama.GenerateAsync(settings.CompletionEndpoint, settings.CompletionModel, prefix, suffix, cancellationToken);
    }

    internal ScriptAiMcpSession? GetMcpSession(string token) =>
        token.Length > 0 && _sessions.TryGetValue(token, out var session) ? session : null;

    public string StartAgent(ScriptAgentRequestDto request)
    {
        var settings = GetSettings();
        if (!settings.AgentEnabled)
            throw RpcException.Conflict("The script agent is turned off.");
        if (string.IsNullOrWhiteSpace(request.SceneName))
            throw RpcException.BadRequest("The agent needs a scene.");
        var executable = ResolveExecutable(settings.AgentExecutable)
            ?? throw RpcException.Conflict($"'{settings.AgentExecutable}' was not found.");

        var jobId = Guid.NewGuid().ToString("N");
        var workspace = Path.Combine(Path.GetTempPath(), "mividex-script-ai", jobId);
        Directory.CreateDirectory(workspace);
        var drafts = new ConcurrentDictionary<string, string>();
        var originals = new Dictionary<string, ScriptAgentInputDto>();
        foreach (var script in request.Scripts)
        {
            // The two-digit index keeps names unique when scripts share a name, and invalid file
            // name characters are removed; e.g. the third script "My:Script" becomes
            // "02_MyScript.as" on Windows.
            var path = Path.Combine(workspace, $"{drafts.Count:D2}_{string.Concat(script.Name.Split(Path.GetInvalidFileNameChars()))}.as");
            File.WriteAllText(path, script.Content);
            drafts[script.Id] = path;
            originals[script.Id] = script;
        }

        // 32 random bytes give a 64-character lowercase hex token.
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        // Permissions come from the settings snapshot taken at start; later settings changes do
        // not reach a running agent.
        _sessions[token] = new ScriptAiMcpSession(request.SceneName, settings.AgentReadScene, settings.AgentReadAssets,
            settings.AgentReadConsole, settings.AgentWriteScripts, settings.AgentWriteEntities, settings.AgentWriteComponents,
            settings.AgentSaveScene, drafts);

        // Loopback only: the agent program runs on this machine.
        var mcpUrl = $"http://127.0.0.1:{WebAppGlobals.Port}/api/script-ai/mcp";
        File.WriteAllText(Path.Combine(workspace, "mcp.json"), JsonSerializer.Serialize(new
        {
            mcpServers = new { scene = new { type = "http", url = mcpUrl, headers = new { Authorization = "Bearer " + token } } }
        }, s_json));

        var startInfo = new ProcessStartInfo(executable)
        {
            WorkingDirectory = workspace,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        startInfo.ArgumentList.Add(request.Prompt);
        startInfo.Environment["MIVIDEX_MCP_URL"] = mcpUrl;
        startInfo.Environment["MIVIDEX_MCP_TOKEN"] = token;
        // The request's model wins unless it is blank.
        startInfo.Environment["MIVIDEX_AGENT_MODEL"] = string.IsNullOrWhiteSpace(request.Model) ? settings.AgentModel : request.Model;
        startInfo.Environment["MIVIDEX_AGENT_REASONING"] = request.ReasoningEffort;
        startInfo.Environment["MIVIDEX_AGENT_APPROVAL"] = request.ApprovalMode;

        var job = new AgentJob(jobId);
        // Registered before the run starts, so GetAgentJob finds the job as "queued" at once.
        _jobs[jobId] = job;
        // Not awaited; RunAgentAsync catches its own failures and always removes the token and
        // workspace.
        _ = Task.Run(() => RunAgentAsync(job, startInfo, TimeSpan.FromSeconds(settings.AgentTimeoutSeconds), token, workspace, drafts, originals));
        return jobId;
    }

    public ScriptAgentJobDto GetAgentJob(string jobId)
    {
        var job = _jobs.TryGetValue(jobId, out var found) ? found : throw RpcException.NotFound($"Agent job '{jobId}' does not exist.");
        lock (job)
            return new ScriptAgentJobDto { JobId = job.Id, State = job.State, Summary = job.Summary, Error = job.Error, Changes = job.Changes.ToList() };
    }

    public void CancelAgent(string jobId)
    {
        var job = _jobs.TryGetValue(jobId, out var found) ? found : throw RpcException.NotFound($"Agent job '{jobId}' does not exist.");
        // Only signals; RunAgentAsync kills the process and records "cancelled".
        job.Cancellation.Cancel();
    }

    private async Task RunAgentAsync(AgentJob job, ProcessStartInfo startInfo, TimeSpan timeout, string token, string workspace,
        ConcurrentDictionary<string, string> drafts, Dictionary<string, ScriptAgentInputDto> originals)
    {
        // Fires on user cancel or on timeout; the catch below tells them apart by checking
        // job.Cancellation.
        using var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(job.Cancellation.Token);
        timeoutSource.CancelAfter(timeout);
        try
        {
            using var process = Process.Start(startInfo) ?? throw new InvalidOperationException("The agent did not start.");
            lock (job)
                job.State = "running";
            // Both pipes are drained while the agent runs; reading them only after exit can hang
            // once a pipe buffer fills and the agent blocks writing.
            var output = process.StandardOutput.ReadToEndAsync(timeoutSource.Token);
            var error = process.StandardError.ReadToEndAsync(timeoutSource.Token);
            try
            {
                await process.WaitForExitAsync(timeoutSource.Token);
            }
            catch (OperationCanceledException)
            {
                process.Kill(true);
                lock (job)
                {
                    job.State = job.Cancellation.IsCancellationRequested ? "cancelled" : "failed";
                    job.Error = job.Cancellation.IsCancellationRequested ? "" : "The agent ran out of time.";
                }
                return;
            }

            // Drafts are read after the agent exits; only files whose content differs from the
            // original script count as changes.
            var changes = drafts
                .Select(d => (Id: d.Key, Content: File.ReadAllText(d.Value)))
                .Where(d => d.Content != originals[d.Id].Content)
                .Select(d => new ScriptAgentChangeDto { ScriptId = d.Id, ScriptName = originals[d.Id].Name, Content = d.Content })
                .ToList();
            var summary = (await output).Trim();
            var errorText = (await error).Trim();
            lock (job)
            {
                job.Summary = summary;
                job.Changes = changes;
                job.State = process.ExitCode == 0 ? "completed" : "failed";
                // stderr is reported only on a nonzero exit code.
                job.Error = process.ExitCode == 0 ? "" : errorText;
            }
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Script agent job {JobId} failed", job.Id);
            lock (job)
            {
                job.State = "failed";
                job.Error = ex.Message;
            }
        }
        finally
        {
            // Runs on every outcome: the token stops working once the run ends, and the workspace
            // is removed.
            _sessions.TryRemove(token, out _);
            try { Directory.Delete(workspace, true); } catch (IOException) { }
        }
    }

    private static string? ResolveExecutable(string executable)
    {
        if (string.IsNullOrWhiteSpace(executable))
            return null;
        if (Path.IsPathRooted(executable))
            return File.Exists(executable) ? executable : null;
        // Each PATH folder is tried with every extension before the next folder; e.g. "agent" with
        // PATH "C:\a;C:\b" tries C:\a\agent.exe, .cmd, .bat, C:\a\agent, then C:\b.
        var extensions = OperatingSystem.IsWindows() ? new[] { ".exe", ".cmd", ".bat", "" } : new[] { "" };
        return (Environment.GetEnvironmentVariable("PATH") ?? "")
            .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
            .SelectMany(dir => extensions.Select(ext => Path.Combine(dir, executable + ext)))
            .FirstOrDefault(File.Exists);
    }

    private static ScriptAiHealthPartDto Part(bool ready, string message) => new() { Ready = ready, Message = message };

    private sealed class AgentJob(string id)
    {
        public string Id { get; } = id;
        public CancellationTokenSource Cancellation { get; } = new();
        /// <summary>
        /// Moves through "queued", "running", then "completed", "failed" or "cancelled"; read and
        /// written under lock(job).
        /// </summary>
        public string State { get; set; } = "queued";
        public string Summary { get; set; } = "";
        public string Error { get; set; } = "";
        public IList<ScriptAgentChangeDto> Changes { get; set; } = new List<ScriptAgentChangeDto>();
    }
}
