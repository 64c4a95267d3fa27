/*
 * Contract for Discord sign-in: get the client ID, exchange a nullable code, read the auth token
 * and connection status, and disconnect.
 */
using MiviDex.Web.Api.Dto;

namespace MiviDex.Web.Services.Login;

public interface IDiscordAuthService
{
    Task<string?> GetClientId();
    Task<bool> StartCodeExchange(string? code);
    Task<string?> GetAuthToken();
    Task<DiscordStatusDTO?> GetConnectedStatus();
    Task<bool> Disconnect();
}
