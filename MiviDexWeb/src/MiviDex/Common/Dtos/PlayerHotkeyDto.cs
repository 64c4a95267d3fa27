using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Common.Dtos;

/// <summary>
/// One player an overlay button targets: the team and the lane (role) of the player.
/// </summary>
public class PlayerHotkeyDto
{
    public Team Team { get; set; }
    public Lane Role { get; set; }
}
