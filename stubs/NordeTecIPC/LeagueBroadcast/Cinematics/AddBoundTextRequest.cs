// Stand-in for the maker's NordeTecIPC library (not served): adds a text prop to a cinematic.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class AddBoundTextRequest
{
    public string CinematicId { get; set; } = "";
    public string? Text { get; set; }
    public string? Font { get; set; }
}
