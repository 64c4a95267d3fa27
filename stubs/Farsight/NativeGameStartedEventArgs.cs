// Stand-in for the maker's Farsight library (not served): raised by LeagueConnector when the game's
// injected module connects.
namespace Farsight;

public sealed class NativeGameStartedEventArgs : EventArgs
{
}
