// Stand-in for the maker's NordeTecIPC library (not served): the flatbuffer table of a finished
// game's history that the game module sends. The project only names it as the record type of the
// games folder (FlatbuffersFileDatabaseController<PostGameHistoricGameData>) and reads none of its
// fields, so it carries none.
namespace NordeTecIPC.LeagueBroadcast.PostGame;

public class PostGameHistoricGameData
{
}
