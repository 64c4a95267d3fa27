// Stand-in for the maker's NordeTecIPC library (not served): sets a prop's style.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class SetPropStyleRequest
{
    public string CinematicId { get; set; } = "";
    public string PropId { get; set; } = "";
    public string? Style { get; set; }
    public string? Font { get; set; }
}
