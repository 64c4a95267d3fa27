using MiviDex.Common.Style.Set;

namespace MiviDex.Web.Api.Dto;

/// <summary>
/// A local style set kept in sync with a cloud record. LastSyncedHash is the content hash both
/// sides had at the last sync (the baseline of the three-way decision); null before the first.
/// </summary>
public class LocalSyncState
{
    public string? CloudId { get; set; }
    public string LocalName { get; set; } = "";
    public SetPhaseType Phase { get; set; }
    public string? LastSyncedHash { get; set; }
    public DateTime? LastSyncedAt { get; set; }
    public bool AutoSync { get; set; } = true;
}
