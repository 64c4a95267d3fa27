using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.PostGame;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.PostGame.Gold;

/// <summary>
/// Builds a game's gold graph from the gold history stored with each team's post-game record.
/// </summary>
public class PostGameGoldGraphController
{
    private readonly GameDatabase _gameDb;

    public PostGameGoldGraphController(GameDatabase gameDb)
    {
        _gameDb = gameDb;
    }

    /// <summary>Null when the game has no post-game record or no team history in it.</summary>
    public async Task<PostGameGoldGraph?> GetGameGoldGraph(uint gameId)
    {
        var infos = await _gameDb.GetPostGameInfosForGameAsync(gameId, PostGameDataType.PostGame);
        if (infos == null)
        {
            return null;
        }

        var blue = PostGameGraphPoint.ReadSeries(infos.TeamInfos.FirstOrDefault(t => t.TeamSide == Team.Order)?.HistoricBlob);
        var red = PostGameGraphPoint.ReadSeries(infos.TeamInfos.FirstOrDefault(t => t.TeamSide == Team.Chaos)?.HistoricBlob);
        if (blue.Count == 0 && red.Count == 0)
        {
            return null;
        }

        return PostGameGoldGraph.Create(gameId, blue, red);
    }
}
