namespace MiviDex.Web.Api.Dto;

public class DiscordStatusDTO
{
    public bool Connected { get; set; }
    /// <summary>
    /// Both names are nullable, so callers should not assume either is set.
    /// </summary>
    public string? DisplayName { get; set; }
    public string? Username { get; set; }
}
