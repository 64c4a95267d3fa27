namespace MiviDex.GameLib.PostGame.Gold;

/// <summary>
/// The gold of both teams over a game, and the blue side's lead (blue minus red, negative when red
/// leads) at each sample both teams have.
/// </summary>
public class PostGameGoldGraph
{
    public uint GameId { get; set; }
    public List<PostGameGraphPoint> BlueGold { get; set; } = new();
    public List<PostGameGraphPoint> RedGold { get; set; } = new();
    public List<PostGameGraphPoint> GoldDifference { get; set; } = new();

    public static PostGameGoldGraph Create(uint gameId, List<PostGameGraphPoint> blue, List<PostGameGraphPoint> red) => new()
    {
        GameId = gameId,
        BlueGold = blue,
        RedGold = red,
        GoldDifference = blue.Zip(red, (b, r) => new PostGameGraphPoint(b.Time, b.Value - r.Value)).ToList(),
    };
}
