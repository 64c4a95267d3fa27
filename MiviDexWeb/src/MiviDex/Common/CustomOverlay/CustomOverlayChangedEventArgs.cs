namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// Raised after any change to the overlay list; carries the whole list as it now stands.
/// </summary>
public class CustomOverlayChangedEventArgs(IReadOnlyList<CustomOverlay> overlays) : EventArgs
{
    public IReadOnlyList<CustomOverlay> Overlays { get; } = overlays;
}
