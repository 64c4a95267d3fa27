namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// One player of a game as the overlays show it: the in-game name split into name and tag, the
/// roster names when known, the team, the champion and whether the champion is alive.
/// </summary>
public class TabPlayer
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string PlayerName { get; set; } = string.Empty;
    public string PlayerHashtag { get; set; } = string.Empty;
    public string GivenName { get; set; } = string.Empty;
    public string FamilyName { get; set; } = string.Empty;
    public uint NetworkId { get; set; }
    public byte Team { get; set; }
    public string Champion { get; set; } = string.Empty;
    public bool IsAlive { get; set; }
}
