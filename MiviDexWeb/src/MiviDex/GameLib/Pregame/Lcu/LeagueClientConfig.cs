using MiviDex.Common.Config;

namespace MiviDex.GameLib.Pregame.Lcu;

/// <summary>
/// Where the League client's local API answers. An empty Address means there is no client: the
/// pre-game layer then stays "not connected".
/// </summary>
[ConfigFile(FileName = "LeagueClient")]
[ConfigFileVersion("1.0")]
public class LeagueClientConfig : ConfigFile
{
    public override void UpdateFileVersion(Version previous)
    {
    }

    /// <summary>
    /// Base address of the client API, for example https://127.0.0.1:PORT (the port and password
    /// are in the client's lockfile).
    /// </summary>
    public string Address { get; set; } = "";

    /// <summary>
    /// Password of the client API; the user name is always "riot".
    /// </summary>
    public string Password { get; set; } = "";

    /// <summary>
    /// How often the client is read, in milliseconds.
    /// </summary>
    public int PollIntervalMs { get; set; } = 1000;
}
