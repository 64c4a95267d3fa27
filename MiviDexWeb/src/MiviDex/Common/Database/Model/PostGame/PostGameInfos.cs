namespace MiviDex.Common.Database.Model.PostGame;

/// <summary>
/// The player and team rows of one record (DataType) of a game.
/// </summary>
public class PostGameInfos
{
    public List<PostGamePlayerInfo> PlayerInfos { get; set; } = new();

    public List<PostGameTeamInfo> TeamInfos { get; set; } = new();
}
