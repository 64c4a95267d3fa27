using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.PostGame;

namespace MiviDex.GameLib.PostGame.Damage;

/// <summary>
/// Builds a game's damage graph from the players' rows of its post-game record.
/// </summary>
public class PostGameDamageGraphController
{
    private readonly GameDatabase _gameDb;

    public PostGameDamageGraphController(GameDatabase gameDb)
    {
        _gameDb = gameDb;
    }

    /// <summary>Null when the game has no post-game record.</summary>
    public async Task<PostGameDamageGraph?> GetDamageGraphForGame(uint gameId)
    {
        var infos = await _gameDb.GetPostGameInfosForGameAsync(gameId, PostGameDataType.PostGame);
        if (infos == null)
        {
            return null;
        }

        return new PostGameDamageGraph
        {
            GameId = gameId,
            Players = infos.PlayerInfos.Select(PostGameDamageEntry.From).OrderBy(p => p.PlayerIndex).ToList(),
        };
    }
}
