using System.Text.Json;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Config;
using MiviDex.Host.Services;

namespace MiviDex.Tests.Host;

public class CrashReportGeneratorTests
{
    [Fact]
    public void ReportHoldsTheExceptionItWasGivenAndTheLogTail()
    {
        // CreateDirectory also returns the folder when it already exists.
        var logPath = Path.Combine(Directory.CreateDirectory(ConfigUtils.LogPath).FullName, "crash-test-log.txt");
        File.WriteAllText(logPath, "last line before the crash");
        Exception exception;
        try
        {
            // Thrown and caught so the exception carries a stack trace naming this method, which
            // the report must contain.
            throw new InvalidOperationException("overlay state broke") { Data = { ["matchId"] = 17 } };
        }
        catch (Exception e)
        {
            exception = e;
        }

        new CrashReportGenerator(NullLogger<CrashReportGenerator>.Instance).HandleException(exception, logPath);

        // Reports are named by process id; earlier ones from the same process may exist, so the
        // newest is taken.
        var report = new DirectoryInfo(Path.Combine(ConfigUtils.BaseAppDataPath, "CrashReports"))
            .GetFiles($"CrashReport_*_{Environment.ProcessId}.json").OrderBy(f => f.LastWriteTimeUtc).Last();
        using var json = JsonDocument.Parse(File.ReadAllText(report.FullName));
        var root = json.RootElement;
        Assert.Equal(typeof(InvalidOperationException).FullName, root.GetProperty("ExceptionType").GetString());
        Assert.Equal("overlay state broke", root.GetProperty("Message").GetString());
        Assert.Contains(nameof(ReportHoldsTheExceptionItWasGivenAndTheLogTail), root.GetProperty("StackTrace").GetString());
        // The int 17 from Data appears in the report as the string "17".
        Assert.Equal("17", root.GetProperty("Data").GetProperty("matchId").GetString());
        // The log file holds one line, so its tail is the whole file.
        Assert.Equal("last line before the crash", root.GetProperty("Log").GetString());
    }
}
