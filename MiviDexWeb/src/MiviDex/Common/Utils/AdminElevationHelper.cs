using System.Diagnostics;

namespace MiviDex.Common.Utils;

/// <summary>
/// Runs the program with administrator rights: tells whether it does, restarts it elevated, and
/// registers (or removes) a logon scheduled task that starts it elevated. Elevation is a Windows
/// matter; on other systems only IsRunningAsAdmin answers, and the rest does nothing and reports
/// failure.
/// </summary>
public static class AdminElevationHelper
{
    private const string TaskName = "MiviDex (elevated)";

    public static bool IsRunningAsAdmin() => Environment.IsPrivilegedProcess;

    /// <summary>
    /// Starts this program again with the "runas" verb and ends the current process once it started.
    /// </summary>
    public static void RestartAsAdmin()
    {
        var path = Environment.ProcessPath;
        if (!OperatingSystem.IsWindows() || path is null)
        {
            return;
        }

        var args = string.Join(' ', Environment.GetCommandLineArgs().Skip(1).Select(a => $"\"{a}\""));
        var started = Process.Start(new ProcessStartInfo(path, args) { UseShellExecute = true, Verb = "runas" });
        if (started is not null)
        {
            Environment.Exit(0);
        }
    }

    public static bool EnableAutoRunAsAdmin()
    {
        var path = Environment.ProcessPath;
        return path is not null &&
               RunSchtasks($"/Create /F /TN \"{TaskName}\" /TR \"\\\"{path}\\\"\" /SC ONLOGON /RL HIGHEST");
    }

    public static bool DisableAutoRunAsAdmin() => RunSchtasks($"/Delete /F /TN \"{TaskName}\"");

    private static bool RunSchtasks(string arguments)
    {
        if (!OperatingSystem.IsWindows())
        {
            return false;
        }

        try
        {
            using var process = Process.Start(new ProcessStartInfo("schtasks.exe", arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            });
            if (process is null)
            {
                return false;
            }
            process.WaitForExit();
            return process.ExitCode == 0;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
