namespace MiviDex.Common.Database.Model.PostGame;

/// <summary>
/// Which record of a game's statistics a row belongs to: the full post-game record, the overview
/// numbers, or the official match history. Stored as a byte.
/// </summary>
public enum PostGameDataType : byte
{
    PostGame = 0,
    Overview = 1,
    Official = 2,
}
