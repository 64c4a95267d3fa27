using System.Reflection;
using MiviDex.Common.Config;
using Serilog;

namespace MiviDex.Host.Services;

/// <summary>
/// Last-resort crash logging for unhandled exceptions that escape the normal handlers.
///
/// It writes a report to the CrashReports folder under the app data path (or the temp directory
/// if that fails), and then lets the process terminate. It never swallows exceptions itself and
/// never tries to recover.
/// </summary>
public static class LastChanceCrashLogger
{
    private static bool _installed;

    /// <summary>
    /// Installs the AppDomain.UnhandledException last-chance logger.
    /// </summary>
    public static void Install()
    {
        if (_installed)
        {
            return;
        }

        // Set before subscribing so a second Install call never adds the handler twice; the flag
        // is not thread-safe.
        _installed = true;

        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
    }

    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        try
        {
            // Falls back to "unknown" because the entry assembly can be null, for example when
            // hosted by unmanaged code.
            var version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown";
            var report =
                $"Timestamp: {DateTimeOffset.Now:O}\n" +
                $"AppVersion: {version}\n" +
                $"IsTerminating: {e.IsTerminating}\n" +
                $"Exception:\n{e.ExceptionObject}\n";

            // The process id keeps two crashes in the same second from overwriting one another's
            // report.
            var fileName = $"CrashReport_{DateTime.Now:yyyy-MM-dd-HH-mm-ss}_{Environment.ProcessId}_lastchance.txt";

            try
            {
                var crashReportsPath = Path.Combine(ConfigUtils.BaseAppDataPath, "CrashReports");
                Directory.CreateDirectory(crashReportsPath);
                File.WriteAllText(Path.Combine(crashReportsPath, fileName), report);
            }
            catch
            {
                // Fall back to the temp directory so the crash is still recorded somewhere recoverable.
                File.WriteAllText(Path.Combine(Path.GetTempPath(), fileName), report);
            }
        }
        catch
        {
            // A last-chance diagnostic must never itself become the new crash. If the report
            // cannot be written, let the process terminate normally.
        }
        finally
        {
            // Serilog is flushed only when the runtime is about to terminate, so buffered log
            // events reach their sinks before exit.
            if (e.IsTerminating)
            {
                try
                {
                    // A failing flush is ignored so the handler never throws during termination.
                    Log.CloseAndFlush();
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
