// Stand-in for the maker's NordeTecIPC library (not served): replaces one track of a prop.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class SetTrackRequest
{
    public string CinematicId { get; set; } = "";
    public string PropId { get; set; } = "";
    public CinematicTrack Track { get; set; } = new();
}
