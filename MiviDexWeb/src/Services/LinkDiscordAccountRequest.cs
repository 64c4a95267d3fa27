/*
 * Carries the Discord user id and name to link; both default to empty strings.
 */
namespace MiviDex.Web.Services
{
    public class LinkDiscordAccountRequest
    {
        public string DiscordUserId { get; set; } = string.Empty;
        public string DiscordUsername { get; set; } = string.Empty;
    }
}
