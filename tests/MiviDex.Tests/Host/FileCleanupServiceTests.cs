using MiviDex.Common.Config;
using MiviDex.Host.Services;
using MiviDex.Web.Config;
using Microsoft.Extensions.Logging.Abstractions;

namespace MiviDex.Tests.Host;

public class FileCleanupServiceTests
{
    [Fact]
    public async Task StartKeepsOnlyTheNewestLogsOfEachKind()
    {
        var logs = Directory.CreateDirectory(ConfigUtils.LogPath);
        var libLogs = Directory.CreateDirectory(Path.Combine(ConfigUtils.BaseLibPath, "logs"));
        for (var i = 0; i < 5; i++)
        {
            // i = 0 is the oldest (5 days) and i = 4 the newest (1 day); keeping 3 leaves 2, 3 and
            // 4.
            Write(Path.Combine(logs.FullName, $"log-{i}.txt"), daysAgo: 5 - i);
            Write(Path.Combine(libLogs.FullName, $"lblib_{i}.bblog"), daysAgo: 5 - i);
        }
        // Oldest of all, but outside the log-*.txt pattern, so it must survive.
        var other = Path.Combine(logs.FullName, "notes.txt");
        Write(other, daysAgo: 10);

        var service = new FileCleanupService(NullLogger<FileCleanupService>.Instance, new AppConfig { LogsToKeep = 3 });
        await service.StartAsync(CancellationToken.None);

        Assert.Equal(["log-2.txt", "log-3.txt", "log-4.txt"], logs.GetFiles("log-*.txt").Select(f => f.Name).Order());
        Assert.Equal(["lblib_2.bblog", "lblib_3.bblog", "lblib_4.bblog"],
            libLogs.GetFiles("lblib_*.bblog").Select(f => f.Name).Order());
        Assert.True(File.Exists(other));
    }

    private static void Write(string path, int daysAgo)
    {
        File.WriteAllText(path, "log");
        // Only the creation time is backdated; every write time falls at the moment of the test.
        File.SetCreationTime(path, DateTime.Now.AddDays(-daysAgo));
    }
}
