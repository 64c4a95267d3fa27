/*
 * Contract for Twitch sign-in: get the client ID, exchange a nullable code, read the token,
 * status, broadcaster ID and username, and disconnect.
 */
using MiviDex.Web.Api.Dto;

namespace MiviDex.Web.Services.Login;

public interface ITwitchAuthService
{
    Task<string?> GetClientId();
    Task<bool> StartCodeExchange(string? code);
    Task<string?> GetAuthToken();
    Task<TwitchStatusDTO?> GetConnectedStatus();
    Task<bool> Disconnect();
    Task<string?> GetBroadcasterId();
    Task<string?> GetBroadcasterUsername();
}
