// Stand-in for the maker's NordeTecIPC library (not served): the cinematic library as one message.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class CinematicList
{
    public IList<Cinematic>? Cinematics { get; set; }
}
