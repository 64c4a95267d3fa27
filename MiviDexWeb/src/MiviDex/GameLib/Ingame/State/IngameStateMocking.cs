using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// A simulated game for previewing the overlays without a running game: ten players on two teams
/// whose clock runs on while mocking is on. The configuration picks which simulated features the
/// overlays get.
/// </summary>
public class IngameStateMocking : IngameState
{
    private static readonly string[] Roles = ["Top", "Jungle", "Mid", "Bot", "Support"];
    private static readonly string[] BlueChampions = ["Aatrox", "LeeSin", "Ahri", "Jinx", "Thresh"];
    private static readonly string[] RedChampions = ["Ornn", "Vi", "Orianna", "Kaisa", "Nautilus"];

    private readonly Lock _configLock = new();
    private MockingConfiguration _config = new();
    private float _gameTime;

    public IngameStateMocking()
    {
        Update(CreateSnapshot(0f));
    }

    public MockingConfiguration Config
    {
        get
        {
            lock (_configLock) return _config;
        }
    }

    /// <summary>
    /// Replaces the whole configuration.
    /// </summary>
    public void SetMockingConfiguration(MockingConfiguration configuration)
    {
        lock (_configLock) _config = configuration.Clone();
    }

    /// <summary>
    /// Changes the configuration through the given update. The update runs on a copy that then
    /// replaces the configuration, so readers never see a half-applied change.
    /// </summary>
    public void UpdateMockingConfiguration(Action<MockingConfiguration> update)
    {
        lock (_configLock)
        {
            var next = _config.Clone();
            update(next);
            _config = next;
        }
    }

    /// <summary>
    /// Runs the simulated game clock on by the given time.
    /// </summary>
    public void Advance(TimeSpan elapsed)
    {
        _gameTime += (float)elapsed.TotalSeconds;
        Update(CreateSnapshot(_gameTime));
    }

    protected override MockingConfiguration? GetMockingConfiguration() => Config.Clone();

    private static GameInfo CreateSnapshot(float gameTime)
    {
        var heroes = new List<AIHeroClient>();
        for (var index = 0; index < 10; index++)
        {
            var blue = index < 5;
            heroes.Add(new AIHeroClient
            {
                HeroIndex = index,
                Info = new HeroInfo
                {
                    NetworkId = (uint)(0x40000001 + index),
                    Team = blue ? (byte)1 : (byte)2,
                    Name = $"{(blue ? "Blue" : "Red")} {Roles[index % 5]}#MOCK"
                },
                Common = new HeroCommon
                {
                    Identifier = (blue ? BlueChampions : RedChampions)[index % 5],
                    IsAlive = true
                }
            });
        }

        return new GameInfo { GameTime = gameTime, Heroes = heroes };
    }
}
