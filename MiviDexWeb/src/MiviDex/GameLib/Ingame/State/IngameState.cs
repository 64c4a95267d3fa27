using System.Reactive.Subjects;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.Ingame.State.Data;
using MiviDex.GameLib.Ingame.State.Event;
using MiviDex.GameLib.Ingame.State.Transition;
using MiviDex.GameLib.Ingame.Utility;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// The state of a real game, built from the snapshots its data source sends. The serialization
/// manager turns it into the updates the overlays get.
/// </summary>
public class IngameState : IStateDataSource
{
    private readonly Lock _lock = new();
    private List<TabPlayer> _players = new();
    private List<string>? _heroOrder;
    private TransitionEvents _pendingEvents = new();
    private readonly List<IngameSideInfoPage> _infoPages = new();

    public IngameState()
    {
        GameUpdate = new BehaviorSubject<IngameStateUpdateData>(new IngameStateUpdateData(new IngameFrontendData(), null));
    }

    public BehaviorSubject<GameInfo?> CurrentGameInfo { get; } = new(null);

    public BehaviorSubject<IngameStateUpdateData> GameUpdate { get; }

    public TransitionData TransitionData { get; } = new();

    public GameChampionCache? ChampionCache { get; } = new();

    public ObjectiveBuffTracker ObjectiveBuffs { get; } = new();

    /// <summary>
    /// The players' in-game names in the order the overlays show them: the order the caster set
    /// (SetHeroOrder), else by team, then by position in the game's hero list.
    /// </summary>
    public List<string> OrderedHeroNames
    {
        get
        {
            lock (_lock) return _players.Select(player => player.Name).ToList();
        }
    }

    /// <summary>
    /// Orders the players by the names given, now and in every later snapshot; names the game
    /// does not know are kept for when such a player comes.
    /// </summary>
    public void SetHeroOrder(List<string> orderedNames)
    {
        lock (_lock)
        {
            _heroOrder = orderedNames.ToList();
            _players = IngameUtils.OrderPlayers(_players, _heroOrder);
        }
    }

    /// <summary>
    /// The same names by team (Order, Chaos), each in the order the overlays show them.
    /// </summary>
    public Dictionary<Team, List<string>> OrderedHeroNamesByTeam
    {
        get
        {
            lock (_lock)
            {
                return _players
                    .GroupBy(player => (Team)player.Team)
                    .ToDictionary(team => team.Key, team => team.Select(player => player.Name).ToList());
            }
        }
    }

    /// <summary>
    /// The game's version as "major.minor" (the patch), or an empty string before the first
    /// snapshot that names it.
    /// </summary>
    public string MajorMinorGameVersion =>
        CurrentGameInfo.Value?.GameVersion is { } version ? string.Join('.', version.Split('.').Take(2)) : string.Empty;

    /// <summary>
    /// The name a player is shown by: the in-game name without its tag.
    /// </summary>
    public string ResolvePlayerDisplayName(string name, short team) => name.Split('#')[0];

    public IReadOnlyList<TabPlayer> Players
    {
        get
        {
            lock (_lock) return _players;
        }
    }

    /// <summary>
    /// Takes a new snapshot: the players are rebuilt from its heroes, and every hero that died
    /// since the previous snapshot goes to the kill feed of the next update and to the damage events.
    /// </summary>
    public void Update(GameInfo snapshot)
    {
        var players = snapshot.Heroes
            .OrderBy(hero => hero.Info.Team)
            .ThenBy(hero => hero.HeroIndex)
            .Select(ToPlayer)
            .ToList();
        lock (_lock)
        {
            if (_heroOrder != null)
                players = IngameUtils.OrderPlayers(players, _heroOrder);
        }

        var deaths = new List<TabPlayer>();
        lock (_lock)
        {
            var before = _players.ToDictionary(player => player.NetworkId, player => player.IsAlive);
            foreach (var player in players)
            {
                if (!before.TryGetValue(player.NetworkId, out var wasAlive) || wasAlive == player.IsAlive)
                    continue;
                if (player.IsAlive)
                    continue;
                deaths.Add(player);
                (_pendingEvents.KillFeed ??= new()).Add(new KillFeedEvent
                {
                    VictimNetworkId = player.NetworkId,
                    VictimName = player.Name,
                    VictimTeam = player.Team,
                    VictimChampion = player.Champion,
                    GameTime = snapshot.GameTime
                });
            }

            _players = players;
        }

        foreach (var player in deaths)
            TransitionData.DamageTracker.RecordPlayerDeath(player.NetworkId, player.Name, snapshot.GameTime);

        CurrentGameInfo.OnNext(snapshot);
    }

    /// <summary>
    /// Hands the overlays a new update: the current state with the overlays that the given
    /// conditions show, and what happened since the last update.
    /// </summary>
    public IngameStateUpdateData Publish(IngameStateSerializationData showing, IngameEventSelection selection)
    {
        TransitionEvents events;
        var tracker = TransitionData.DamageTracker;
        var data = new IngameFrontendData
        {
            GameTime = CurrentGameInfo.Value?.GameTime ?? 0f,
            Overlays = showing.GetActiveOverlays().ToList(),
            IsTeamfight = showing.IsTeamfight,
            DamageTrackingStart = showing.DamageTrackingStart,
            DamageTrackingEnd = showing.DamageTrackingEnd,
            Mocking = GetMockingConfiguration(),
            DamageRecap = selection.DamageRecapEventId is { } recapId ? tracker.GetEventById(recapId) : null,
            DamageRecapDisplayMode = selection.DamageRecapDisplayMode,
            ObjectiveDps = selection.ObjectiveDpsEventId is { } objectiveId ? tracker.GetEventById(objectiveId) : null,
            TeamfightTimeline = selection.TeamfightEventId is { } teamfightId ? tracker.GetEventById(teamfightId) : null,
            ChampionDetailPlayerIndex = selection.ChampionDetailPlayerIndex
        };
        lock (_lock)
        {
            data.Players = _players.ToList();
            data.InfoPages = _infoPages.ToList();
            events = _pendingEvents;
            _pendingEvents = new TransitionEvents();
        }

        var update = new IngameStateUpdateData(data, events.IsEmpty ? null : events);
        GameUpdate.OnNext(update);
        return update;
    }

    public void ClearInfoPages()
    {
        lock (_lock) _infoPages.Clear();
    }

    public void AddInfoPageType(IngameSideInfoPage.IngameSideInfoPageType type)
    {
        lock (_lock) _infoPages.Add(new IngameSideInfoPage(type));
    }

    /// <summary>
    /// The mocked features a mocked game shows; a real game shows none.
    /// </summary>
    protected virtual MockingConfiguration? GetMockingConfiguration() => null;

    private static TabPlayer ToPlayer(AIHeroClient hero)
    {
        var name = hero.Info.Name ?? string.Empty;
        var split = name.Split('#');
        return new TabPlayer
        {
            Name = name,
            PlayerName = split.ElementAtOrDefault(0) ?? string.Empty,
            PlayerHashtag = split.ElementAtOrDefault(1) ?? string.Empty,
            NetworkId = hero.Info.NetworkId,
            Team = hero.Info.Team,
            Champion = hero.Common.Identifier ?? string.Empty,
            IsAlive = hero.Common.IsAlive
        };
    }
}
