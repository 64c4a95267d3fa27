namespace MiviDex.GameLib.Ingame.State.Serialization;

/// <summary>
/// The in-game overlays the program knows, by name and by number: the number of an overlay is its
/// place in IngameStateSerializationData.OverlayNames, as the disabled-overlay ids count it.
/// </summary>
public sealed class IngameOverlayRegistry
{
    public IReadOnlyList<string> OverlayNames => IngameStateSerializationData.OverlayNames;

    public bool IsKnown(string overlayName) => OverlayNames.Contains(overlayName);

    public int GetId(string overlayName) => OverlayNames.ToList().IndexOf(overlayName);

    public string? GetName(int overlayId) => overlayId >= 0 && overlayId < OverlayNames.Count ? OverlayNames[overlayId] : null;
}
