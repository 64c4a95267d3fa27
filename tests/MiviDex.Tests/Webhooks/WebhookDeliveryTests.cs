using System.Net;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Farsight.Auth;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Services;
using MiviDex.Web.Controllers;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Webhooks;

namespace MiviDex.Tests.Webhooks;

/// <summary>
/// The webhook endpoints on a test server, registered the way AddWebhookIntegration registers
/// them, delivering to a listener on this machine.
/// </summary>
public sealed class WebhookDeliveryTests : IAsyncLifetime
{
    private WebApplication _app = null!;
    private HttpClient _client = null!;
    private readonly CredentialsConfig _credentials = new();
    private WebApplication _receiver = null!;
    private string _listenerUrl = "";
    /// <summary>
    /// RunContinuationsAsynchronously keeps the test's continuation off the receiver's request
    /// thread; TrySetResult keeps only the first delivery.
    /// </summary>
    private readonly TaskCompletionSource<(byte[] Body, string? Signature)> _received = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public async Task InitializeAsync()
    {
        // The receiver: Kestrel on a free loopback port.
        var receiverBuilder = WebApplication.CreateSlimBuilder();
        // Port 0 makes the OS pick a free port; the bound address is read from Urls after
        // StartAsync.
        receiverBuilder.WebHost.UseUrls("http://127.0.0.1:0");
        _receiver = receiverBuilder.Build();
        _receiver.MapPost("/hook", async (HttpContext context) =>
        {
            using var buffer = new MemoryStream();
            await context.Request.Body.CopyToAsync(buffer);
            _received.TrySetResult((buffer.ToArray(), context.Request.Headers[WebhookDeliveryService.SignatureHeader]));
            return Results.Accepted();
        });
        await _receiver.StartAsync();
        _listenerUrl = _receiver.Urls.First() + "/hook";

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddControllers().AddApplicationPart(typeof(WebhookSettingsController).Assembly);
        // The same instance the test holds, so GrantWebhooks changes what the controllers see.
        builder.Services.AddSingleton(_credentials);
        builder.Services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        builder.Services.AddScoped<IFeatureEntitlementService, FeatureEntitlementService>();
        builder.Services.AddSingleton(new WebhooksConfig());
        // The named client is registered under "webhooks".
        builder.Services.AddHttpClient("webhooks");
        builder.Services.AddSingleton<WebhookDeliveryService>();
        // Both registrations resolve to one WebhookDeliveryService, so they share its state.
        builder.Services.AddSingleton<IWebhookService>(sp => sp.GetRequiredService<WebhookDeliveryService>());
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
    }

    public async Task DisposeAsync()
    {
        await _receiver.DisposeAsync();
        await _app.DisposeAsync();
    }

    /// <summary>The test's own call signs in and grants the paid feature.</summary>
    private void GrantWebhooks()
    {
        // The session expires an hour after the test starts, long enough for any call the test
        // makes.
        _credentials.SetSession(MiviDex.Common.Auth.Providers.EmailPasswordAuth.ProviderName, "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        _credentials.SetFeatures(["Webhooks"]);
    }

    [Fact]
    public async Task RegisteredEndpointReceivesASignedTestEvent()
    {
        // A free account cannot register an endpoint.
        var request = new { name = "local", url = _listenerUrl, enabled = true, events = new[] { "category:game-action" } };
        // Without the Webhooks feature, creating an endpoint is refused.
        Assert.Equal(HttpStatusCode.Forbidden, (await _client.PostAsJsonAsync("/api/settings/webhooks", request)).StatusCode);

        GrantWebhooks();
        var created = await _client.PostAsJsonAsync("/api/settings/webhooks", request);
        Assert.Equal(HttpStatusCode.OK, created.StatusCode);
        var answer = JsonDocument.Parse(await created.Content.ReadAsStringAsync()).RootElement;
        var id = answer.GetProperty("endpoint").GetProperty("id").GetString();
        // The secret is returned only here; the listing below leaves it out.
        var secret = answer.GetProperty("secret").GetString()!;

        var test = await _client.PostAsync($"/api/settings/webhooks/{id}/test", null);
        var (body, signature) = await _received.Task;

        // The signature is "sha256=" plus the lowercase hex HMAC-SHA256 of the raw body, keyed
        // with the UTF-8 bytes of the secret.
        var expected = "sha256=" + Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), body)).ToLowerInvariant();
        Assert.Equal(expected, signature);
        Assert.Equal("webhook.test", JsonDocument.Parse(body).RootElement.GetProperty("event").GetString());
        var result = JsonDocument.Parse(await test.Content.ReadAsStringAsync()).RootElement;
        Assert.True(result.GetProperty("success").GetBoolean());
        // 202 is the receiver's Accepted, passed back as the delivery's HTTP status.
        Assert.Equal(202, result.GetProperty("httpStatus").GetInt32());

        var listed = JsonDocument.Parse(await _client.GetStringAsync("/api/settings/webhooks")).RootElement;
        var endpoint = listed.GetProperty("endpoints")[0];
        // The successful test delivery sets lastSuccessAtUtc.
        Assert.Equal(JsonValueKind.String, endpoint.GetProperty("lastSuccessAtUtc").ValueKind);
        Assert.False(endpoint.TryGetProperty("secret", out _));
    }

    [Fact]
    public async Task UnknownEventsAndPlainHttpTargetsAreRefused()
    {
        GrantWebhooks();
        // An event name that is not recognised is refused with 400.
        var unknown = new { name = "x", url = _listenerUrl, enabled = true, events = new[] { "game.unknown" } };
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsJsonAsync("/api/settings/webhooks", unknown)).StatusCode);

        // /api/webhooks takes only https targets.
        var plain = new { name = "x", url = "http://example.com/hook", secret = "s", events = new string[0] };
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsJsonAsync("/api/webhooks", plain)).StatusCode);
        // A literal loopback address is refused even over https.
        var loopback = new { name = "x", url = "https://127.0.0.1:9/hook", secret = "s", events = new string[0] };
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsJsonAsync("/api/webhooks", loopback)).StatusCode);
        // A literal IPv6 address that is not loopback is accepted over https.
        var accepted = await _client.PostAsJsonAsync("/api/webhooks", new { name = "x", url = "https://[2001:db8::1]/hook", secret = "s", events = new[] { "game.kill" } });
        Assert.Equal(HttpStatusCode.Created, accepted.StatusCode);
        var acceptedId = JsonDocument.Parse(await accepted.Content.ReadAsStringAsync()).RootElement.GetProperty("id").GetString();
        Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync($"/api/webhooks/{acceptedId}")).StatusCode);
        // Deleting an unknown id answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.DeleteAsync("/api/webhooks/none")).StatusCode);
    }
}
