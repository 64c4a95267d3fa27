using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Common.Style.Set;

/// <summary>
/// The variant a style set uses for one variant type, whether the overlay shows it, and what the
/// type's attributes say of it.
/// </summary>
public class StyleSetEntry
{
    public string Variant { get; set; } = "";
    public bool IsActive { get; set; }
    public string Category { get; set; } = "";
    public string? Uri { get; set; }
    public Feature MinimumFeature { get; set; } = Feature.None;
    public string? DisplayName { get; set; }
}
