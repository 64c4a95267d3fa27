namespace MiviDex.Web.Api.Dto;

/// <summary>
/// The registry's list of the user's cloud style sets.
/// </summary>
public class CloudStyleSetsResponse
{
    public List<CloudStyleSetMetadata> StyleSets { get; set; } = [];
}
