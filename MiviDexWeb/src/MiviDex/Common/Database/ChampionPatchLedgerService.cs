using MiviDex.Common.Data;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Common.Database;

/// <summary>
/// Keeps the champion patch ledger: the champions of every game version the asset cache holds are
/// noted with the oldest version they appear in. Looks for newly cached versions once a minute.
/// </summary>
public class ChampionPatchLedgerService : BackgroundService
{
    private static readonly TimeSpan Interval = TimeSpan.FromMinutes(1);

    private readonly ChampionAvailabilityDatabase _availability;
    private readonly ILogger<ChampionPatchLedgerService> _logger;
    private readonly HashSet<StringVersion> _recorded = new();

    public ChampionPatchLedgerService(ChampionAvailabilityDatabase availability, ILogger<ChampionPatchLedgerService> logger)
    {
        _availability = availability;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(Interval);
        do
        {
            try
            {
                await RecordNewVersionsAsync();
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Could not update the champion patch ledger");
            }
        }
        while (await timer.WaitForNextTickAsync(stoppingToken));
    }

    /// <summary>
    /// Notes the champions of the cached versions not noted yet, oldest version first; gives how
    /// many ledger entries changed.
    /// </summary>
    public async Task<int> RecordNewVersionsAsync()
    {
        var changed = 0;
        foreach (var (version, champions) in ChampionDataCache.AllByVersion.OrderBy(v => v.Key))
        {
            if (!_recorded.Add(version))
                continue;
            changed += await _availability.RecordSeenAsync(champions.Values.Select(c => (c.Id, c.Alias)), $"{version.Major}.{version.Minor}");
        }
        if (changed > 0)
            _logger.LogInformation("Champion patch ledger: {Count} entries noted", changed);
        return changed;
    }
}
