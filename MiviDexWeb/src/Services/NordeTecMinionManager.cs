using System.Collections.Concurrent;
using System.Net;

namespace MiviDex.Web.Services;

/// <summary>
/// Keeps the addresses of the minion machines that registered through /api/minion; a minion
/// registers on start and deregisters when it closes.
/// </summary>
public class NordeTecMinionManager
{
    private readonly ILogger<NordeTecMinionManager> _logger;
    private readonly ConcurrentDictionary<IPAddress, byte> _minions = new();

    public NordeTecMinionManager(ILogger<NordeTecMinionManager> logger)
    {
        _logger = logger;
    }

    /// <summary>The registered minion addresses.</summary>
    public IReadOnlyCollection<IPAddress> Minions => _minions.Keys.ToList();

    /// <summary>Registering an address again keeps one entry for it.</summary>
    public void Register(IPAddress address)
    {
        _minions[address] = 0;
        _logger.LogInformation("Minion {Address} registered ({Count} registered)", address, _minions.Count);
    }

    public void Deregister(IPAddress address)
    {
        if (_minions.TryRemove(address, out _))
        {
            _logger.LogInformation("Minion {Address} deregistered ({Count} registered)", address, _minions.Count);
        }
    }
}
