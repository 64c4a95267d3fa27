using System.Diagnostics;
using MiviDex.Common.Config;

namespace MiviDex.Web.Services;

/// <summary>
/// The scene editor's League game session: the League installs found on this machine, the replays
/// imported into the data folder, and the one game this service starts with a replay and may stop
/// again. A game that the user started is never stopped here.
/// </summary>
public sealed class LeagueGameSessionService : IGameSessionService
{
    /// <summary>
    /// This is also the game executable's file name (FindInstalls adds ".exe"), so both the running
    /// check and the install search depend on it.
    /// </summary>
    private const string GameProcessName = "League of Legends";
    private const string VanguardProcessName = "vgc";
    private const string ReplayExtension = ".rofl";

    private readonly ILogger<LeagueGameSessionService> _logger;
    private readonly Lock _lock = new();
    /// <summary>
    /// Only the process LaunchAsync started; guarded by _lock. It is null before the first launch
    /// and after StopOwnedGameAsync takes it.
    /// </summary>
    private Process? _ownedProcess;

    public LeagueGameSessionService(ILogger<LeagueGameSessionService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Imported replays are kept here; every install can play each of them.
    /// </summary>
    public static string ReplayFolder => Path.Combine(ConfigUtils.DataPath, "replays");

    public IReadOnlyList<SceneEditorLaunchOptionDto> GetLaunchOptions()
    {
        var replays = GetReplays();
        // Vanguard is checked once and shared by every option; the game-running check runs for
        // each install but is the same machine-wide answer.
        var vanguardRunning = IsProcessRunning(VanguardProcessName);
        return FindInstalls()
            .Select(install => new SceneEditorLaunchOptionDto(
                install.Id,
                install.DisplayName,
                FileVersionInfo.GetVersionInfo(install.ExecutablePath).FileVersion,
                vanguardRunning,
                IsProcessRunning(GameProcessName),
                replays))
            .ToList();
    }

    public async Task<ReplayImportResult> ImportReplayAsync(string fileName, Stream stream, CancellationToken cancellationToken)
    {
        // Only the last path segment of the uploaded name is kept, so the file always lands in
        // ReplayFolder; a replay of the same name is overwritten by File.Create.
        var name = Path.GetFileName(fileName);
        if (!string.Equals(Path.GetExtension(name), ReplayExtension, StringComparison.OrdinalIgnoreCase))
            return new ReplayImportResult(false, "Select a .rofl replay file.", null);

        Directory.CreateDirectory(ReplayFolder);
        var target = Path.Combine(ReplayFolder, name);
        await using (var file = File.Create(target))
        {
            await stream.CopyToAsync(file, cancellationToken);
        }

        _logger.LogInformation("Imported replay {FileName}", name);
        return new ReplayImportResult(true, "Replay imported.", ToReplay(target));
    }

    public Task<GameSessionActionResult> LaunchAsync(string installId, string replayId, CancellationToken cancellationToken)
    {
        var install = FindInstalls().FirstOrDefault(i => i.Id == installId);
        // Installs are value tuples, so FirstOrDefault gives a default tuple whose Id is null when
        // nothing matches, never a null install.
        if (install.Id == null)
            return Task.FromResult(Result(false, "The League install was not found."));

        var replay = GetReplays().FirstOrDefault(r => r.Id == replayId);
        if (replay == null)
            return Task.FromResult(Result(false, "The replay was not found."));

        lock (_lock)
        {
            // A launch is refused only while the owned game still runs; an exited one is simply
            // replaced.
            if (_ownedProcess is { HasExited: false })
                return Task.FromResult(Result(false, "A game started from the editor is already running."));

            var startInfo = new ProcessStartInfo(install.ExecutablePath)
            {
                WorkingDirectory = Path.GetDirectoryName(install.ExecutablePath)!,
                UseShellExecute = false,
            };
            // ArgumentList passes the replay path as one argument, so spaces in it need no
            // quoting.
            startInfo.ArgumentList.Add(Path.Combine(ReplayFolder, replay.FileName));
            try
            {
                _ownedProcess = Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to start the game from {Path}", install.ExecutablePath);
                return Task.FromResult(Result(false, "The game could not be started: " + ex.Message));
            }
        }

        return Task.FromResult(Result(true, "The game is starting."));
    }

    public async Task<GameSessionActionResult> StopOwnedGameAsync(CancellationToken cancellationToken)
    {
        Process? process;
        lock (_lock)
        {
            // Taking and clearing the field under the lock lets only one caller stop a given
            // process; killing and waiting happen outside the lock so GetStatus is not held up.
            process = _ownedProcess;
            _ownedProcess = null;
        }

        if (process == null || process.HasExited)
            return Result(false, "No game started from the editor is running.");

        // Also ends any child processes the game started.
        process.Kill(entireProcessTree: true);
        await process.WaitForExitAsync(cancellationToken);
        process.Dispose();
        return Result(true, "The game was stopped.");
    }

    public GameSessionStatusDto GetStatus()
    {
        int? ownedId;
        lock (_lock)
        {
            ownedId = _ownedProcess is { HasExited: false } owned ? owned.Id : null;
        }

        return new GameSessionStatusDto(
            IsProcessRunning(GameProcessName),
            Farsight.LeagueConnector.IsConnected(),
            ownedId != null,
            ownedId);
    }

    /// <summary>
    /// GetStatus takes _lock, and LaunchAsync calls this while already holding it, which relies on
    /// Lock letting the same thread enter again.
    /// </summary>
    private GameSessionActionResult Result(bool success, string message) => new(success, message, GetStatus());

    private static bool IsProcessRunning(string name)
    {
        // Only the count is used, so every Process returned is disposed at once.
        var processes = Process.GetProcessesByName(name);
        foreach (var process in processes)
            process.Dispose();
        return processes.Length > 0;
    }

    private static IReadOnlyList<ReplayDto> GetReplays()
    {
        if (!Directory.Exists(ReplayFolder))
            return [];
        // The replay id is the file name without ".rofl"; sorting ignores case so the list order
        // stays stable.
        return Directory.EnumerateFiles(ReplayFolder, "*" + ReplayExtension)
            .OrderBy(path => path, StringComparer.OrdinalIgnoreCase)
            .Select(ToReplay)
            .ToList();
    }

    private static ReplayDto ToReplay(string path) =>
        new(Path.GetFileNameWithoutExtension(path), Path.GetFileName(path), null, null);

    /// <summary>
    /// League installs in the Riot Games folder of each fixed drive (Windows only): every folder
    /// there that holds Game\League of Legends.exe. The folder name is the install's id.
    /// </summary>
    private static IEnumerable<(string Id, string DisplayName, string ExecutablePath)> FindInstalls()
    {
        // Elsewhere there are no installs, so the option list is empty and every launch reports
        // the install as not found.
        if (!OperatingSystem.IsWindows())
            yield break;

        foreach (var drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady))
        {
            var riotFolder = Path.Combine(drive.RootDirectory.FullName, "Riot Games");
            if (!Directory.Exists(riotFolder))
                continue;

            // The install id is the full folder path; only the display name is the folder's last
            // segment.
            foreach (var folder in Directory.EnumerateDirectories(riotFolder, "League of Legends*"))
            {
                var executable = Path.Combine(folder, "Game", GameProcessName + ".exe");
                if (File.Exists(executable))
                    yield return (folder, Path.GetFileName(folder), executable);
            }
        }
    }
}
