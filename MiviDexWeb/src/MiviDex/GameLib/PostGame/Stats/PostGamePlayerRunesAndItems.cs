using MiviDex.Common.Database.Model.PostGame;
using System.Buffers.Binary;

namespace MiviDex.GameLib.PostGame.Stats;

/// <summary>
/// A player's champion, summoner spells and runes of one game. The stored rune record is a list
/// of little-endian 32-bit rune ids (keystone first).
/// </summary>
public class PostGamePlayerRunesAndItems
{
    public byte PlayerIndex { get; set; }
    public string? ChampionIdentifier { get; set; }
    public long? SummonerSpell1Id { get; set; }
    public long? SummonerSpell2Id { get; set; }
    public List<int> Runes { get; set; } = new();

    public static PostGamePlayerRunesAndItems From(PostGamePlayerInfo p)
    {
        var runes = new List<int>();
        var blob = p.RuneBlob ?? [];
        for (int i = 0; i + 4 <= blob.Length; i += 4)
        {
            runes.Add(BinaryPrimitives.ReadInt32LittleEndian(blob.AsSpan(i, 4)));
        }

        return new PostGamePlayerRunesAndItems
        {
            PlayerIndex = PostGamePlayerStatsExtensions.ToPlayerIndex(p.TeamSide, p.LaneIndex),
            ChampionIdentifier = p.ChampionIdentifier,
            SummonerSpell1Id = p.SummonerSpell1Id,
            SummonerSpell2Id = p.SummonerSpell2Id,
            Runes = runes,
        };
    }
}
