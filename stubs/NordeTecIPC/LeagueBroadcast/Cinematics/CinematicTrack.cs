// Stand-in for the maker's NordeTecIPC library (not served): one animated channel of a prop.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class CinematicTrack
{
    public TrackKind Kind { get; set; }
    public IList<CinematicKeyframe>? Keys { get; set; }
}
