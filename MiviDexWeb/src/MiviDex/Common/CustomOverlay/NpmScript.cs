using System.Diagnostics;
using System.Text.RegularExpressions;

namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// Runs one npm script of an overlay folder (<c>npm run {script}</c>) and keeps it running until
/// stopped. RunAsync returns once the script prints the local address it serves on (Url), when it
/// exits, or when the wait times out.
/// </summary>
public sealed partial class NpmScript(string scriptName, string workingDirectory) : IDisposable
{
    private Process? _process;
    private readonly TaskCompletionSource _urlSeen = new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>Each output line of the script; the flag is true for standard error.</summary>
    public event Action<string, bool>? OutputReceived;

    /// <summary>The first local http(s) address the script printed, or null.</summary>
    public string? Url { get; private set; }

    public async Task RunAsync(Action<string?> onOutput, int timeoutMilliseconds)
    {
        var startInfo = new ProcessStartInfo
        {
            FileName = OperatingSystem.IsWindows() ? "cmd.exe" : "npm",
            Arguments = OperatingSystem.IsWindows() ? $"/c npm run {scriptName}" : $"run {scriptName}",
            WorkingDirectory = workingDirectory,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };
        // Dev servers print colors only to terminals; this keeps the address readable.
        startInfo.Environment["NO_COLOR"] = "1";
        startInfo.Environment["FORCE_COLOR"] = "0";

        var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
        process.OutputDataReceived += (_, e) => OnLine(e.Data, false, onOutput);
        process.ErrorDataReceived += (_, e) => OnLine(e.Data, true, onOutput);
        process.Exited += (_, _) => _urlSeen.TrySetResult();
        if (!process.Start())
            throw new InvalidOperationException($"Failed to start npm run {scriptName}");
        _process = process;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        await Task.WhenAny(_urlSeen.Task, Task.Delay(timeoutMilliseconds));
        if (Url == null && process.HasExited && process.ExitCode != 0)
            throw new InvalidOperationException($"npm run {scriptName} exited with code {process.ExitCode}");
    }

    private void OnLine(string? line, bool isError, Action<string?> onOutput)
    {
        if (line == null)
            return;
        var text = AnsiEscapeRegex().Replace(line, "");
        OutputReceived?.Invoke(text, isError);
        onOutput(text);
        if (Url == null && LocalUrlRegex().Match(text) is { Success: true } match)
        {
            Url = match.Value.TrimEnd('/', '.', ',');
            _urlSeen.TrySetResult();
        }
    }

    /// <summary>Ends the script and everything it started.</summary>
    public void Stop()
    {
        try
        {
            if (_process is { HasExited: false })
                _process.Kill(entireProcessTree: true);
        }
        catch (InvalidOperationException)
        {
            // Already gone.
        }
    }

    public void Dispose()
    {
        _process?.Dispose();
        _process = null;
    }

    [GeneratedRegex(@"\x1B\[[0-9;]*[A-Za-z]")]
    private static partial Regex AnsiEscapeRegex();

    [GeneratedRegex(@"https?://(?:localhost|127\.0\.0\.1|\[::1\]|0\.0\.0\.0)(?::\d+)?[^\s]*", RegexOptions.IgnoreCase)]
    private static partial Regex LocalUrlRegex();
}
