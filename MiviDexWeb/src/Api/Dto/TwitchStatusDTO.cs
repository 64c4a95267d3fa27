namespace MiviDex.Web.Api.Dto;

public class TwitchStatusDTO
{
    public bool Connected { get; set; }
    /// <summary>
    /// DisplayName is nullable, so it can be null even when Connected is true.
    /// </summary>
    public string? DisplayName { get; set; }
}
