namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// The damage events of a game: every player death as it happens, and the teamfights the caster
/// tracks from a start to a stop. Each event gets the next id.
/// </summary>
public class DamageTracker
{
    private readonly Lock _lock = new();
    private readonly List<DamageEventHistoryEntry> _events = new();
    private float? _teamfightStart;
    private readonly List<uint> _teamfightDeaths = new();
    private int _nextId = 1;

    public event EventHandler<DamageEventHistoryEntry>? DamageEventAdded;

    public List<DamageEventHistoryEntry> GetEventHistory()
    {
        lock (_lock) return _events.ToList();
    }

    public DamageEventHistoryEntry? GetEventById(int id)
    {
        lock (_lock) return _events.FirstOrDefault(entry => entry.Id == id);
    }

    public DamageEventHistoryEntry? GetLatestEventByType(DamageEventType type)
    {
        lock (_lock) return _events.LastOrDefault(entry => entry.EventType == type);
    }

    public bool IsTeamfightActive()
    {
        lock (_lock) return _teamfightStart.HasValue;
    }

    public float? GetActiveTeamfightStart()
    {
        lock (_lock) return _teamfightStart;
    }

    public void StartTeamfightTracking(float gameTime)
    {
        lock (_lock)
        {
            _teamfightStart = gameTime;
            _teamfightDeaths.Clear();
        }
    }

    /// <summary>
    /// Ends the tracked teamfight and records it; null when none was tracked.
    /// </summary>
    public DamageEventHistoryEntry? CompleteTeamfightTracking(float gameTime)
    {
        DamageEventHistoryEntry entry;
        lock (_lock)
        {
            if (_teamfightStart is not { } start)
                return null;
            entry = new DamageEventHistoryEntry
            {
                Id = _nextId++,
                EventType = DamageEventType.Teamfight,
                GameTime = start,
                EndGameTime = gameTime,
                Deaths = _teamfightDeaths.ToList()
            };
            _events.Add(entry);
            _teamfightStart = null;
            _teamfightDeaths.Clear();
        }

        DamageEventAdded?.Invoke(this, entry);
        return entry;
    }

    /// <summary>
    /// Records that a hero died; a tracked teamfight counts the death too.
    /// </summary>
    public DamageEventHistoryEntry RecordPlayerDeath(uint networkId, string name, float gameTime)
    {
        DamageEventHistoryEntry entry;
        lock (_lock)
        {
            entry = new DamageEventHistoryEntry
            {
                Id = _nextId++,
                EventType = DamageEventType.PlayerDeath,
                GameTime = gameTime,
                NetworkId = networkId,
                Name = name
            };
            _events.Add(entry);
            if (_teamfightStart.HasValue)
                _teamfightDeaths.Add(networkId);
        }

        DamageEventAdded?.Invoke(this, entry);
        return entry;
    }
}
