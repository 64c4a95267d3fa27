using MiviDex.Common;
using MiviDex.Common.Data;
using MiviDex.Common.Data.AppState;
using MiviDex.GameLib.Pregame.State;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.Pregame.Data.Mocking;

/// <summary>
/// Mocks a finished draft for style work without a League client: two teams of five with their
/// picks locked in and five bans each, plus the fearless bans of two earlier games. With a
/// randomization interval above zero the draft is drawn anew every that many seconds.
/// </summary>
public class ChampSelectStateMock : IDisposable
{
    /// <summary>
    /// The team ids the mock gives the blue and the red side.
    /// </summary>
    public const uint BlueTeamId = 4294967293u;
    public const uint RedTeamId = 4294967294u;

    public const int PlayersPerTeam = 5;
    public const int BansPerTeam = 5;
    /// <summary>
    /// One draft takes 2 games * 2 teams * 5 fearless bans plus 2 teams * (5 bans + 5 picks) = 40
    /// distinct champions from the 45 listed. Raising these counts past the list makes Dequeue
    /// throw on an empty queue.
    /// </summary>
    public const int FearlessGames = 2;

    private static readonly SimpleChampionData[] Champions =
    [
        new() { Id = 1, Alias = "Annie", Name = "Annie" },
        new() { Id = 2, Alias = "Olaf", Name = "Olaf" },
        new() { Id = 3, Alias = "Galio", Name = "Galio" },
        new() { Id = 4, Alias = "TwistedFate", Name = "Twisted Fate" },
        new() { Id = 5, Alias = "XinZhao", Name = "Xin Zhao" },
        new() { Id = 6, Alias = "Urgot", Name = "Urgot" },
        new() { Id = 7, Alias = "Leblanc", Name = "LeBlanc" },
        new() { Id = 8, Alias = "Vladimir", Name = "Vladimir" },
        new() { Id = 9, Alias = "Fiddlesticks", Name = "Fiddlesticks" },
        new() { Id = 10, Alias = "Kayle", Name = "Kayle" },
        new() { Id = 11, Alias = "MasterYi", Name = "Master Yi" },
        new() { Id = 12, Alias = "Alistar", Name = "Alistar" },
        new() { Id = 13, Alias = "Ryze", Name = "Ryze" },
        new() { Id = 14, Alias = "Sion", Name = "Sion" },
        new() { Id = 15, Alias = "Sivir", Name = "Sivir" },
        new() { Id = 16, Alias = "Soraka", Name = "Soraka" },
        new() { Id = 17, Alias = "Teemo", Name = "Teemo" },
        new() { Id = 18, Alias = "Tristana", Name = "Tristana" },
        new() { Id = 19, Alias = "Warwick", Name = "Warwick" },
        new() { Id = 20, Alias = "Nunu", Name = "Nunu & Willump" },
        new() { Id = 21, Alias = "MissFortune", Name = "Miss Fortune" },
        new() { Id = 22, Alias = "Ashe", Name = "Ashe" },
        new() { Id = 23, Alias = "Tryndamere", Name = "Tryndamere" },
        new() { Id = 24, Alias = "Jax", Name = "Jax" },
        new() { Id = 25, Alias = "Morgana", Name = "Morgana" },
        new() { Id = 26, Alias = "Zilean", Name = "Zilean" },
        new() { Id = 27, Alias = "Singed", Name = "Singed" },
        new() { Id = 28, Alias = "Evelynn", Name = "Evelynn" },
        new() { Id = 29, Alias = "Twitch", Name = "Twitch" },
        new() { Id = 30, Alias = "Karthus", Name = "Karthus" },
        new() { Id = 31, Alias = "Chogath", Name = "Cho'Gath" },
        new() { Id = 32, Alias = "Amumu", Name = "Amumu" },
        new() { Id = 33, Alias = "Rammus", Name = "Rammus" },
        new() { Id = 34, Alias = "Anivia", Name = "Anivia" },
        new() { Id = 35, Alias = "Shaco", Name = "Shaco" },
        new() { Id = 36, Alias = "DrMundo", Name = "Dr. Mundo" },
        new() { Id = 37, Alias = "Sona", Name = "Sona" },
        new() { Id = 38, Alias = "Kassadin", Name = "Kassadin" },
        new() { Id = 39, Alias = "Irelia", Name = "Irelia" },
        new() { Id = 40, Alias = "Janna", Name = "Janna" },
        new() { Id = 41, Alias = "Gangplank", Name = "Gangplank" },
        new() { Id = 42, Alias = "Corki", Name = "Corki" },
        new() { Id = 43, Alias = "Karma", Name = "Karma" },
        new() { Id = 44, Alias = "Taric", Name = "Taric" },
        new() { Id = 45, Alias = "Veigar", Name = "Veigar" }
    ];

    private readonly ChampSelectState _state;
    private readonly AppStateContext _appCtx;
    private readonly ILogger<ChampSelectStateMock> _logger;
    /// <summary>
    /// Serialises StartMocking, StopMocking and timer ticks, so a tick never draws while mocking
    /// restarts or stops.
    /// </summary>
    private readonly object _lock = new();
    private Timer? _randomizeTimer;

    public ChampSelectStateMock(ChampSelectState state, AppStateContext appCtx, ILogger<ChampSelectStateMock> logger)
    {
        _state = state;
        _appCtx = appCtx;
        _logger = logger;
    }

    /// <summary>
    /// Fearless bans of the mocked earlier games, by game number.
    /// </summary>
    public Dictionary<uint, List<SimpleChampionData>> FearlessBlueBans { get; private set; } = [];
    public Dictionary<uint, List<SimpleChampionData>> FearlessRedBans { get; private set; } = [];

    /// <summary>
    /// Starts mocking, or restarts it with the new interval. An interval of 0 or less keeps one
    /// draft until mocking stops.
    /// </summary>
    public void StartMocking(float randomizationInterval)
    {
        _logger.LogInformation("Starting champion select mocking (randomization interval {Interval}s)", randomizationInterval);
        lock (_lock)
        {
            // The old timer goes first so two timers never draw at once.
            _randomizeTimer?.Dispose();
            _randomizeTimer = null;

            // A live champion select ends first, so listeners see the mock start.
            if (_state.Current is not null && !_state.IsMock)
            {
                _state.End(false);
            }

            // The mocking flag is raised before the first draft is applied.
            _appCtx.MockingChampionSelect.OnNext(true);
            Randomize();

            if (randomizationInterval > 0)
            {
                var period = TimeSpan.FromSeconds(randomizationInterval);
                // The first tick comes one period later, since Randomize has just run.
                _randomizeTimer = new Timer(_ => OnRandomize(), null, period, period);
            }
        }
    }

    public void StopMocking()
    {
        _logger.LogInformation("Stopping champion select mocking");
        lock (_lock)
        {
            _randomizeTimer?.Dispose();
            _randomizeTimer = null;
            // Only a mocked state is ended; a live champion select that started meanwhile is left
            // running.
            if (_state.IsMock)
            {
                _state.End(false);
            }
            FearlessBlueBans = [];
            FearlessRedBans = [];
            _appCtx.MockingChampionSelect.OnNext(false);
        }
    }

    private void OnRandomize()
    {
        lock (_lock)
        {
            // A tick already queued when the timer was disposed finds null here and draws nothing
            // after StopMocking.
            if (_randomizeTimer is null)
            {
                return;
            }
            // The timer calls this on the thread pool, where an unhandled exception would end the
            // process; a failed draw is logged and the next tick tries again.
            try
            {
                Randomize();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error randomizing mocked champion select");
            }
        }
    }

    /// <summary>
    /// Draws distinct champions for the picks, the bans and the fearless bans and applies the
    /// draft.
    /// </summary>
    private void Randomize()
    {
        // Random keys shuffle the list once; the queue hands each champion out only once, so no
        // champion appears twice across fearless bans, bans and picks.
        var pool = new Queue<SimpleChampionData>(Champions.OrderBy(_ => Random.Shared.Next()));

        var blueFearless = new Dictionary<uint, List<SimpleChampionData>>();
        var redFearless = new Dictionary<uint, List<SimpleChampionData>>();
        for (uint game = 1; game <= FearlessGames; game++)
        {
            // Each earlier game bans as many champions as a team picks.
            blueFearless[game] = Take(pool, PlayersPerTeam);
            redFearless[game] = Take(pool, PlayersPerTeam);
        }
        // Replaced with new dictionaries rather than refilled, so a reader holding the old ones
        // never sees them change.
        FearlessBlueBans = blueFearless;
        FearlessRedBans = redFearless;

        var state = new ChampSelectStateData
        {
            IsActive = true,
            IsConnected = true,
            Phase = "FINALIZATION",
            BlueTeam = CreateTeam(pool, BlueTeamId, "Blue Team", "BLU"),
            RedTeam = CreateTeam(pool, RedTeamId, "Red Team", "RED")
        };
        _state.Update(state, true);
    }

    private static ChampionSelectTeam CreateTeam(Queue<SimpleChampionData> pool, uint teamId, string name, string tag)
    {
        var team = new ChampionSelectTeam
        {
            MetaData = new ChampionSelectTeamMetaData { TeamId = teamId, Name = name, Tag = tag }
        };
        foreach (var champion in Take(pool, BansPerTeam))
        {
            team.Bans.Add(new ChampionSelectBan { Champion = champion });
        }
        var picks = Take(pool, PlayersPerTeam);
        for (int i = 0; i < PlayersPerTeam; i++)
        {
            var lane = (Lane)i;
            team.Slots.Add(new ChampionSelectSlot
            {
                Player = Guid.NewGuid().ToString(),
                PlayerName = $"{tag} {lane}",
                Lane = lane,
                Champion = picks[i],
                IsLocked = true
            });
        }
        return team;
    }

    private static List<SimpleChampionData> Take(Queue<SimpleChampionData> pool, int count)
    {
        var taken = new List<SimpleChampionData>(count);
        for (int i = 0; i < count; i++)
        {
            taken.Add(pool.Dequeue());
        }
        return taken;
    }

    public void Dispose()
    {
        // Only the timer is released; the mocked state and the mocking flag stay as they are.
        _randomizeTimer?.Dispose();
        _randomizeTimer = null;
    }
}
