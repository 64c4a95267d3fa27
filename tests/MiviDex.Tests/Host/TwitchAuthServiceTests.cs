using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Auth.Config;
using MiviDex.Host.Services;

namespace MiviDex.Tests.Host;

/// <summary>
/// The linked Twitch account's status, against Twitch on loopback.
/// </summary>
public sealed class TwitchAuthServiceTests : IAsyncLifetime
{
    private LoopbackTwitch _twitch = null!;
    private CredentialsConfig _credentials = null!;
    private TwitchAuthService _auth = null!;

    public async Task InitializeAsync()
    {
        _twitch = await LoopbackTwitch.StartAsync();
        _credentials = new CredentialsConfig
        {
            TwitchClientId = "client-1",
            TwitchAuthToken = new TwitchAuthToken
            {
                AccessToken = "old-token",
                RefreshToken = "refresh-1",
                DisplayName = "Streamer",
                ValidUntil = DateTime.UtcNow.AddHours(1)
            }
        };
        _auth = new TwitchAuthService(_credentials, _twitch.Config, NullLogger<TwitchAuthService>.Instance);
    }

    public async Task DisposeAsync() => await _twitch.DisposeAsync();

    [Fact]
    public async Task RejectedTokenIsRefreshedAndTheLinkStays()
    {
        // The validate endpoint rejects the stored token, so the status check only stays connected
        // by going through the refresh grant.
        _twitch.ValidateStatus = 401;
        _twitch.TokenAnswer = (200, """{"access_token":"new-token","refresh_token":"refresh-2","expires_in":3600,"scope":["channel:manage:polls"]}""");

        var status = await _auth.GetConnectedStatus();

        Assert.True(status!.Connected);
        Assert.Equal("Streamer", status.DisplayName);
        Assert.Equal("new-token", _credentials.TwitchAuthToken!.AccessToken);
        Assert.Equal("refresh-2", _credentials.TwitchAuthToken.RefreshToken);
        // The stored token had no broadcaster id, so this value can only have come from Twitch
        // after the refresh.
        Assert.Equal("broadcaster-1", _credentials.TwitchAuthToken.BroadcasterId);
    }

    [Fact]
    public async Task RejectedTokenThatCannotBeRefreshedDropsTheLink()
    {
        // TokenAnswer is left at its default here, and this test relies on that answer refusing
        // the refresh.
        _twitch.ValidateStatus = 401;

        Assert.Null(await _auth.GetConnectedStatus());
        Assert.Null(_credentials.TwitchAuthToken);
    }
}
