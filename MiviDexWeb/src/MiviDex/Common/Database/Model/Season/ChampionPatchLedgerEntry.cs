using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// One row of the ChampionPatchLedger table: the oldest patch a champion was seen in.
/// </summary>
public class ChampionPatchLedgerEntry
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int ChampionId { get; set; }

    public string Alias { get; set; } = "";

    public string FirstSeenPatch { get; set; } = "";
}
