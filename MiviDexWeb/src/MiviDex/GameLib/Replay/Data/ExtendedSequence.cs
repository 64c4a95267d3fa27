namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// A stored camera sequence: the tracks the game's replay API plays, and the skybox placement kept
/// beside them.
/// </summary>
public class ExtendedSequence
{
    public Sequence Sequence { get; set; } = new();
    public float SkyboxRotation { get; set; }
    public float SkyboxOffset { get; set; }
}
