// Stand-in for the maker's NordeTecIPC library (not served): adds a logo billboard to a cinematic.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class AddLogoBillboardRequest
{
    public string CinematicId { get; set; } = "";
    public string? Source { get; set; }
}
