namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// How an overlay is served: Static serves the files of its folder under /custom/{slug}; Dev
/// redirects there to the dev server that the overlay's own npm script starts.
/// </summary>
public enum CustomOverlayMode
{
    Static = 0,
    Dev = 1
}
