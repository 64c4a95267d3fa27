/*
 * Deletes old application logs and library logs once at host startup, keeping the newest
 * AppConfig.LogsToKeep files in each of the two folders. Nothing happens on stop.
 */
using MiviDex.Common.Config;
using MiviDex.Web.Config;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Host.Services;

internal class FileCleanupService : IHostedService
{
    private readonly ILogger<FileCleanupService> _logger;
    private readonly AppConfig _appConfig;

    public FileCleanupService(ILogger<FileCleanupService> logger, AppConfig appConfig)
    {
        _logger = logger;
        _appConfig = appConfig;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("Starting File cleanup. Removing old logs");
        var info = new DirectoryInfo(ConfigUtils.LogPath);
        if (info.Exists)
        {
            // Only files matching log-*.txt are counted or deleted; other files in the folder are
            // ignored.
            var logs = info.GetFiles("log-*.txt");

            if (logs.Length > _appConfig.LogsToKeep)
            {
                // Oldest first by creation time: with 12 logs and LogsToKeep at 10, the two
                // earliest-created files are deleted. ToArray fixes the list before any deletion
                // begins.
                foreach (var logFile in logs.OrderBy(f => f.CreationTime)
                             .Take(logs.Length - _appConfig.LogsToKeep).ToArray())
                {
                    // A file locked by the running logger is skipped so the host still starts.
                    try
                    {
                        logFile.Delete();
                    }
                    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                    {
                        _logger.LogWarning(ex, "Could not delete old log {LogFile}", logFile.FullName);
                    }
                }
            }
        }

        _logger.LogDebug("Removing old lib logs");
        var libInfo = new DirectoryInfo(Path.Combine(ConfigUtils.BaseLibPath, "logs"));
        if (libInfo.Exists)
        {
            // The library folder follows the same rule, with its own pattern and the same
            // LogsToKeep limit.
            var logs = libInfo.GetFiles("lblib_*.bblog");

            if (logs.Length > _appConfig.LogsToKeep)
            {
                foreach (var logFile in logs.OrderBy(f => f.CreationTime)
                             .Take(logs.Length - _appConfig.LogsToKeep).ToArray())
                {
                    try
                    {
                        logFile.Delete();
                    }
                    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                    {
                        _logger.LogWarning(ex, "Could not delete old log {LogFile}", logFile.FullName);
                    }
                }
            }
        }
        

        _logger.LogInformation("File cleanup complete");
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
