using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Result of a caster command as returned to the panel; a 401 failure is thrown instead of being
/// returned here.
/// </summary>
public partial class CasterCommandResultDto : IRpcSerializable<CasterCommandResultDto>
{
    /// <summary>Whether the command was accepted.</summary>
    public bool Ok { get; set; }

    /// <summary>Error message when <see cref="Ok"/> is false.</summary>
    public string Error { get; set; } = "";

    /// <summary>
    ///     The executed entry as JSON, present on success.
    /// </summary>
    public string EntryJson { get; set; } = "";
}
