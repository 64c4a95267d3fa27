/*
 * Runs and tracks one npm dev server per custom overlay in Dev mode, as a hosted service.
 * StartAsync checks for node and npm, subscribes to overlay changes and fires off a start for each
 * Dev overlay; a start installs dependencies, launches the dev script and records a state of
 * Starting, then Running with a URL, or Error. Three dictionaries keyed by overlay id hold the
 * scripts, states and logs, all guarded by one lock. Output lines go to a per-overlay log and are
 * broadcast to the web UI socket. Stopping a server, removing an overlay or host shutdown stops
 * and disposes scripts.
 */
using System.Diagnostics;
using MiviDex.Common.CustomOverlay;
using MiviDex.Common.Utils;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.UI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// A fresh instance means Stopped with no URL or error; the manager always stores new instances
/// rather than changing existing ones, which the start path relies on for its identity checks.
/// </summary>
public class DevServerState
{
    public DevServerStatus Status { get; set; } = DevServerStatus.Stopped;
    public string? Url { get; set; }
    public string? Error { get; set; }
}

/// <summary>
/// Thrown by the start path when the startup check found node or npm missing.
/// </summary>
public class NodeNotFoundException() : Exception("node or npm not found on PATH. Install from https://nodejs.org or via scoop: scoop install nodejs");

public class CustomOverlayDevServerManager : IHostedService, IDisposable
{
    /// <summary>
    /// Null until StartAsync has run the check; the start path refuses only on an explicit false,
    /// so a start before the check still proceeds.
    /// </summary>
    public static bool? NodeAvailable { get; private set; }

    private readonly ILogger<CustomOverlayDevServerManager> _logger;
    private readonly CustomOverlayManager _overlayManager;
    private readonly IServiceProvider _services;
    /// <summary>
    /// An entry exists only while a dev script is registered, and its presence blocks a second
    /// start for the same overlay.
    /// </summary>
    private readonly Dictionary<Guid, NpmScript> _scripts = [];
    /// <summary>
    /// States outlive scripts: a stopped or failed overlay keeps its Stopped or Error state here
    /// until it is removed or the service stops.
    /// </summary>
    private readonly Dictionary<Guid, DevServerState> _states = [];
    /// <summary>
    /// Logs are created by the first appended line and are not removed by StopServer, so history
    /// survives a stop and restart of the same overlay.
    /// </summary>
    private readonly Dictionary<Guid, CustomOverlayDevServerLog> _logs = [];
    private readonly Lock _lock = new();

    public CustomOverlayDevServerManager(
        ILogger<CustomOverlayDevServerManager> logger,
        CustomOverlayManager overlayManager,
        IServiceProvider services)
    {
        _logger = logger;
        _overlayManager = overlayManager;
        _services = services;
    }

    public List<DevServerLogEntry> GetLogs(Guid overlayId)
    {
        using (_lock.EnterScope())
        {
            if (_logs.TryGetValue(overlayId, out var log))
                return log.Snapshot();
            return [];
        }
    }

    /// <summary>
    /// AppendLog calls Append only after this scope ends, so the manager lock is never held while a
    /// log's own lock is taken.
    /// </summary>
    private CustomOverlayDevServerLog GetOrCreateLog(Guid overlayId)
    {
        using (_lock.EnterScope())
        {
            if (!_logs.TryGetValue(overlayId, out var log))
            {
                log = new CustomOverlayDevServerLog();
                _logs[overlayId] = log;
            }
            return log;
        }
    }

    private void AppendLog(Guid overlayId, string message, DevServerLogLevel level)
    {
        // Blank lines never reach the history or the UI.
        if (string.IsNullOrWhiteSpace(message)) return;
        var entry = GetOrCreateLog(overlayId).Append(message, level);
        try
        {
            // Resolved on each call; when no socket server is registered the line is only stored,
            // and broadcast failures are logged at Debug level.
            var socket = _services.GetService<WebUISocketServer>();
            socket?.BroadcastAsync(new CustomOverlayDevServerLogMessage { OverlayId = overlayId.ToString(), Entry = entry });
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Failed to broadcast dev server log for overlay {OverlayId}", overlayId);
        }
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Checked once here; a missing tool leaves the change subscription in place but skips
        // every auto-start.
        NodeAvailable = CheckNode();
        CustomOverlayManager.CustomOverlayChanged += OnOverlaysChanged;

        if (!NodeAvailable.Value)
        {
            _logger.LogWarning("node/npm not found on PATH — dev overlay servers will not auto-start");
            return Task.CompletedTask;
        }

        foreach (var overlay in _overlayManager.GetAll().Where(o => o.Mode == CustomOverlayMode.Dev))
        {
            // Starts are not awaited so host startup does not wait for npm install or the dev
            // server; the start method records failures in the overlay's state.
            _ = StartServerAsync(overlay, cancellationToken);
        }

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        CustomOverlayManager.CustomOverlayChanged -= OnOverlaysChanged;

        using (_lock.EnterScope())
        {
            // Every live script is stopped and disposed, then all three maps are emptied, so no
            // state or log survives a stop of the service.
            foreach (var (id, script) in _scripts)
            {
                script.Stop();
                script.Dispose();
            }
            _scripts.Clear();
            _states.Clear();
            _logs.Clear();
        }
        return Task.CompletedTask;
    }

    public async Task StartServerAsync(Guid overlayId, CancellationToken cancellationToken = default)
    {
        var overlay = _overlayManager.GetById(overlayId);
        // Unknown ids and overlays not in Dev mode are ignored without error.
        if (overlay == null || overlay.Mode != CustomOverlayMode.Dev) return;

        await StartServerAsync(overlay, cancellationToken);
    }

    public void StopServer(Guid overlayId)
    {
        using (_lock.EnterScope())
        {
            if (_scripts.TryGetValue(overlayId, out var script))
            {
                script.Stop();
                script.Dispose();
                _scripts.Remove(overlayId);
            }
            // The state becomes Stopped even when no script existed; replacing a Starting instance
            // also makes an in-flight start give up at its next identity check.
            _states[overlayId] = new DevServerState { Status = DevServerStatus.Stopped };
        }
    }

    public DevServerState GetState(Guid overlayId)
    {
        using (_lock.EnterScope())
        {
            // Unknown overlays report a default Stopped state.
            return _states.TryGetValue(overlayId, out var state) ? state : new DevServerState();
        }
    }

    public string? GetDevServerUrl(Guid overlayId)
    {
        using (_lock.EnterScope())
        {
            // Null unless the server reached Running.
            if (_states.TryGetValue(overlayId, out var state) && state.Status == DevServerStatus.Running)
                return state.Url;
            return null;
        }
    }

    private async Task StartServerAsync(CustomOverlay overlay, CancellationToken cancellationToken)
    {
        // A missing folder or package.json ends the start with an Error state and no exception.
        if (!Directory.Exists(overlay.SourcePath) || !File.Exists(Path.Combine(overlay.SourcePath, "package.json")))
        {
            lock (_lock)
            {
                _states[overlay.Id] = new DevServerState { Status = DevServerStatus.Error, Error = "package.json not found in source path" };
            }
            return;
        }

        // The Error state is written before throwing so GetState reflects it.
        if (NodeAvailable == false)
        {
            lock (_lock)
            {
                _states[overlay.Id] = new DevServerState { Status = DevServerStatus.Error, Error = "node not found" };
            }
            throw new NodeNotFoundException();
        }

        // This exact instance acts as a token: later steps continue only while _states still holds
        // it, so a stop, removal or newer start in between makes this attempt back off.
        var startingState = new DevServerState { Status = DevServerStatus.Starting };
        lock (_lock)
        {
            // A registered script or a start already in progress means there is nothing to do.
            if (_scripts.ContainsKey(overlay.Id) || (_states.TryGetValue(overlay.Id, out var existing) && existing.Status == DevServerStatus.Starting))
                return;
            _states[overlay.Id] = startingState;
        }

        try
        {
            await EnsureDependenciesInstalledAsync(overlay, cancellationToken);

            var script = new NpmScript(overlay.DevScript, overlay.SourcePath);
            // Dev script stderr lines are logged at Error level, stdout lines at Info.
            script.OutputReceived += (line, isError) =>
            {
                AppendLog(overlay.Id, line, isError ? DevServerLogLevel.Error : DevServerLogLevel.Info);
            };
            lock (_lock)
            {
                // If the state was replaced while dependencies installed, the new script is
                // disposed before it is registered or run.
                if (!_states.TryGetValue(overlay.Id, out var current) || !ReferenceEquals(current, startingState))
                {
                    script.Dispose();
                    return;
                }
                _scripts[overlay.Id] = script;
            }

            // This callback only mirrors output to the debug logger; the overlay log gets lines
            // through OutputReceived.
            await script.RunAsync(output =>
            {
                if (output != null)
                    _logger.LogDebug("DevOverlay [{Name}]: {Output}", overlay.Name, output);
            }, 30000);

            lock (_lock)
            {
                if (!_states.TryGetValue(overlay.Id, out var current) || !ReferenceEquals(current, startingState))
                    return;
                // A run that completes without script.Url is reported as Error, while the script
                // stays registered in _scripts.
                if (!string.IsNullOrEmpty(script.Url))
                {
                    _states[overlay.Id] = new DevServerState { Status = DevServerStatus.Running, Url = script.Url };
                }
                else
                {
                    _states[overlay.Id] = new DevServerState { Status = DevServerStatus.Error, Error = "Dev server started but no URL detected" };
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Dev server failed for overlay {Name}", overlay.Name);
            // The message reaches the overlay log even for a stale attempt, but script and state
            // are only touched if this attempt still owns the state.
            AppendLog(overlay.Id, ex.Message, DevServerLogLevel.Error);
            lock (_lock)
            {
                if (!_states.TryGetValue(overlay.Id, out var current) || !ReferenceEquals(current, startingState))
                    return;
                if (_scripts.Remove(overlay.Id, out var script))
                {
                    script.Stop();
                    script.Dispose();
                }
                _states[overlay.Id] = new DevServerState { Status = DevServerStatus.Error, Error = ex.Message };
            }
        }
    }

    private void OnOverlaysChanged(object? sender, CustomOverlayChangedEventArgs e)
    {
        var currentIds = e.Overlays.Select(o => o.Id).ToHashSet();
        lock (_lock)
        {
            var oldIds = _scripts.Keys.Where(id => !currentIds.Contains(id)).ToList();
            foreach (var id in oldIds)
            {
                _scripts[id].Stop();
                _scripts[id].Dispose();
                _scripts.Remove(id);
                _states.Remove(id);
                _logs.Remove(id);
            }
        }
    }

    private async Task EnsureDependenciesInstalledAsync(CustomOverlay overlay, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Ensuring npm dependencies are installed for overlay {Name}", overlay.Name);

        // On Windows npm runs through cmd.exe /c so the shell resolves it from PATH; the flags
        // skip npm's funding and audit steps.
        var arguments = OperatingSystem.IsWindows() ? "/c npm install --no-fund --no-audit" : "install --no-fund --no-audit";
        var startInfo = new ProcessStartInfo
        {
            FileName = OperatingSystem.IsWindows() ? "cmd.exe" : "npm",
            Arguments = arguments,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true,
            WorkingDirectory = overlay.SourcePath
        };

        using var process = Process.Start(startInfo);
        if (process == null) throw new Exception("Failed to start npm install");

        // Collects both streams so a failure message can carry npm's output.
        var output = new System.Text.StringBuilder();
        process.OutputDataReceived += (_, args) =>
        {
            if (args.Data == null) return;
            _logger.LogDebug("DevOverlay [{Name}] npm install: {Output}", overlay.Name, args.Data);
            output.AppendLine(args.Data);
            AppendLog(overlay.Id, args.Data, DevServerLogLevel.Info);
        };
        process.ErrorDataReceived += (_, args) =>
        {
            if (args.Data == null) return;
            _logger.LogDebug("DevOverlay [{Name}] npm install: {Output}", overlay.Name, args.Data);
            output.AppendLine(args.Data);
            AppendLog(overlay.Id, args.Data, DevServerLogLevel.Warn);
        };

        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        // The async wait honours cancellation, throwing into the start method's catch; the
        // parameterless WaitForExit then waits for the redirected-output handlers to finish before
        // the exit code and output are read.
        await process.WaitForExitAsync(cancellationToken);
        process.WaitForExit();

        if (process.ExitCode != 0)
        {
            var details = output.ToString().Trim();
            // Example: exit code 1 with output "ERR x" becomes "npm install failed: ERR x"; no
            // output gives just "npm install failed".
            throw new Exception(string.IsNullOrWhiteSpace(details) ? "npm install failed" : $"npm install failed: {details}");
        }
    }

    private static bool CheckNode()
    {
        try
        {
            // Both must succeed; npm is not probed if node fails, and any exception counts as
            // unavailable.
            return CheckCommand("node", "--version")
                && CheckCommand("npm", "--version");
        }
        catch
        {
            return false;
        }
    }

    private static bool CheckCommand(string command, string arguments)
    {
        var startInfo = new ProcessStartInfo
        {
            FileName = OperatingSystem.IsWindows() ? "cmd.exe" : command,
            Arguments = OperatingSystem.IsWindows() ? $"/c {command} {arguments}" : arguments,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };
        using var process = Process.Start(startInfo);
        // Waits up to 3000 ms; a process that did not start gives null, and null compared with 0
        // is false.
        process?.WaitForExit(3000);
        return process?.ExitCode == 0;
    }

    public void Dispose()
    {
        // Disposes any remaining scripts under the lock; after StopAsync the map is already empty.
        using (_lock.EnterScope())
        {
            foreach (var script in _scripts.Values)
            {
                script.Dispose();
            }
        }
    }
}
