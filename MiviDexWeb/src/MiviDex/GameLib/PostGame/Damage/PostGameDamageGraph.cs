namespace MiviDex.GameLib.PostGame.Damage;

/// <summary>The damage of all ten players of a game, in player index order.</summary>
public class PostGameDamageGraph
{
    public uint GameId { get; set; }
    public List<PostGameDamageEntry> Players { get; set; } = new();
}
