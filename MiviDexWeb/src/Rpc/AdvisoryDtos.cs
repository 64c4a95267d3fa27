/*
 * Serializable shapes for advisories sent over RPC, where each user-visible text field (title,
 * body, link label) is a list of per-locale entries rather than a single string.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

[RpcTable]
public partial class LocalizedTextDto
{
    public string Locale { get; set; } = "";
    public string Text { get; set; } = "";
}

[RpcTable]
public partial class AdvisoryDto
{
    public string Id { get; set; } = "";
    public int Revision { get; set; }
    public string Severity { get; set; } = "";
    /// <summary>
    /// A freshly constructed advisory is dismissible until this is cleared.
    /// </summary>
    public bool Dismissible { get; set; } = true;
    public IList<LocalizedTextDto> Title { get; set; } = new List<LocalizedTextDto>();
    public IList<LocalizedTextDto> Body { get; set; } = new List<LocalizedTextDto>();
    public string LinkUrl { get; set; } = "";
    public IList<LocalizedTextDto> LinkLabel { get; set; } = new List<LocalizedTextDto>();
    public string Signal { get; set; } = "";
    public long UpdatedAt { get; set; }
}
