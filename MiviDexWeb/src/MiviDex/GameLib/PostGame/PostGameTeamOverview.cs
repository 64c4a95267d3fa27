using MiviDex.GameLib.PostGame.Stats;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.PostGame;

/// <summary>
/// One team's post-game numbers: of a single game, or summed over the complete games of a match
/// (then Side is the side of its last game and Players stays empty).
/// </summary>
public class PostGameTeamOverview
{
    public uint TeamId { get; set; }
    public string Name { get; set; } = "";
    public string Tag { get; set; } = "";
    public string? IconUri { get; set; }
    public Team Side { get; set; }
    public int Wins { get; set; }
    public int Kills { get; set; }
    public int Deaths { get; set; }
    public int Assists { get; set; }
    public float Gold { get; set; }
    public uint Towers { get; set; }
    public uint TurretPlates { get; set; }
    public uint Grubs { get; set; }
    public uint RiftHeralds { get; set; }
    public List<PostGamePlayerStats> Players { get; set; } = new();
}
