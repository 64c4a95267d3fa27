// Stand-in for the maker's NordeTecIPC library (not served): the command that has the game's module
// play a cinematic from a time on its clock.
using NordeTecIPC.LeagueBroadcast.Cinematics;

namespace NordeTecIPC.LeagueBroadcast.Commands.Cinematics;

public class PlayCinematicCommand
{
    public Cinematic Cinematic { get; set; } = new();
    public float StartTime { get; set; }
}
