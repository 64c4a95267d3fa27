// Stand-in for the maker's NordeTecIPC library (not served): one hero (a player's champion) in a game
// snapshot.
namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public sealed class AIHeroClient
{
    /// <summary>Position of the hero in the game's hero list.</summary>
    public int HeroIndex { get; set; }
    public HeroInfo Info { get; set; } = new();
    public HeroCommon Common { get; set; } = new();
}
