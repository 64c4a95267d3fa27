namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// The state handed to the in-game overlays: the game clock, the ten players, the overlays to show
/// and, for a mocked game, which mocked features are on.
/// </summary>
public class IngameFrontendData
{
    public float GameTime { get; set; }

    public List<TabPlayer> Players { get; set; } = new();

    /// <summary>
    /// Names of the overlays that are showing, as named in IngameStateSerializationData.
    /// </summary>
    public List<string> Overlays { get; set; } = new();

    public MockingConfiguration? Mocking { get; set; }
}
