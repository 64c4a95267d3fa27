using MiviDex.Common.Config;

namespace MiviDex.GameLib.Ingame.Config;

/// <summary>
/// Settings of the in-game component: whether it runs at start, how often the game is read and how
/// often the overlays get a new state.
/// </summary>
[ConfigFile("Ingame")]
[ConfigFileVersion("1.0")]
public class IngameConfigFile : ConfigFile
{
    public bool ComponentEnabled { get; set; } = true;

    public int PollingIntervalInMilliseconds { get; set; } = 250;

    public int StateUpdateIntervalInMilliseconds { get; set; } = 500;

    /// <summary>
    /// Time planned for one game of a match when the match sets none.
    /// </summary>
    public TimeSpan DefaultTimePerGame { get; set; } = TimeSpan.FromMinutes(45);

    /// <summary>
    /// Where the running game serves its local replay API (playback and interface rendering).
    /// </summary>
    public string ReplayApiAddress { get; set; } = "https://127.0.0.1:2999/";

    public override void UpdateFileVersion(Version previous)
    {
    }
}
