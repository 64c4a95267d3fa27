namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// Both values are stored as given; nothing here keeps Current between 0 and Max.
/// </summary>
public class IngameHealthData
{
    public float Current { get; set; }
    public float Max { get; set; }
}
