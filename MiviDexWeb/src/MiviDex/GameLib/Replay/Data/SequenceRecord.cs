namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// One stored camera sequence: its name (unique without regard to case), its tracks as JSON and the
/// skybox placement.
/// </summary>
public class SequenceRecord
{
    public string Name { get; set; } = "";
    public string SequenceJson { get; set; } = "";
    public float SkyboxRotation { get; set; }
    public float SkyboxOffset { get; set; }
}
