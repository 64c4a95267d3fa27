namespace MiviDex.GameLib.Cinematics.Data;

/// <summary>
/// One stored cinematic: its id and name as columns, the whole cinematic (props, tracks, keys) as JSON.
/// </summary>
public class CinematicRecord
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Json { get; set; } = "";

    /// <summary>When the cinematic was first stored; the library lists in this order.</summary>
    public DateTime CreatedAt { get; set; }
}
