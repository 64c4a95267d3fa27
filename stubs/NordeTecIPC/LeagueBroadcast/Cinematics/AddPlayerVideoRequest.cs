// Stand-in for the maker's NordeTecIPC library (not served): adds a player's video to a cinematic.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class AddPlayerVideoRequest
{
    public string CinematicId { get; set; } = "";
    public string? Source { get; set; }
    public byte TeamSlot { get; set; }
    public byte PlayerSlot { get; set; }
}
