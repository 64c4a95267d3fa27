using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.GameLib.Pregame.State;
using MiviDex.Tests.Database;
using MiviDex.Web.Services.Webhooks;

namespace MiviDex.Tests.Webhooks;

/// <summary>
/// A draft starting on the program's champion select state reaches a registered endpoint through
/// the dispatch service and the delivery queue, signed with the endpoint's secret.
/// </summary>
public sealed class WebhookDispatchTests
{
    [Fact]
    public async Task ChampSelectStartIsDeliveredSignedToASubscribedEndpoint()
    {
        // Continuations run off the receiver's request thread, so the test resumes without
        // blocking the handler's Results.Ok response.
        var received = new TaskCompletionSource<(byte[] Body, string? Signature)>(TaskCreationOptions.RunContinuationsAsynchronously);
        var receiverBuilder = WebApplication.CreateSlimBuilder();
        // Port 0 lets the OS pick a free port; Urls holds the real one only after StartAsync.
        receiverBuilder.WebHost.UseUrls("http://127.0.0.1:0");
        await using var receiver = receiverBuilder.Build();
        receiver.MapPost("/hook", async (HttpContext context) =>
        {
            using var buffer = new MemoryStream();
            await context.Request.Body.CopyToAsync(buffer);
            // TrySetResult ignores a second delivery of the same event instead of throwing.
            received.TrySetResult((buffer.ToArray(), context.Request.Headers[WebhookDeliveryService.SignatureHeader]));
            return Results.Ok();
        });
        await receiver.StartAsync();

        await using var host = await DatabaseTestHost.StartAsync(services =>
        {
            services.AddSingleton(new WebhooksConfig());
            services.AddHttpClient("webhooks");
            services.AddSingleton<WebhookDeliveryService>();
            services.AddSingleton<WebhookDispatchService>();
            // The hosted service resolves the same singleton, so the instance the app uses is the
            // one whose loop runs.
            services.AddHostedService(sp => sp.GetRequiredService<WebhookDispatchService>());
        });
        var credentials = host.Get<CredentialsConfig>();
        // Session and features must be in place before the POST to the settings endpoint.
        credentials.SetSession(EmailPasswordAuth.ProviderName, "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        credentials.SetFeatures(["Webhooks", "Broadcast"]);
        credentials.SetAccessLoaded(true);

        var created = await host.Client.PostAsJsonAsync("/api/settings/webhooks",
            new { name = "draft", url = receiver.Urls.First() + "/hook", enabled = true, events = new[] { "category:champselect" } });
        // The secret comes back in the creation response and is needed to recompute the signature.
        var secret = JsonDocument.Parse(await created.Content.ReadAsStringAsync()).RootElement.GetProperty("secret").GetString()!;

        host.Get<ChampSelectState>().Update(new ChampSelectStateData(), isMock: false);

        var (body, signature) = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // The HMAC is computed over the raw received bytes, not re-serialized JSON, so any byte
        // change fails the match.
        var expected = "sha256=" + Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), body)).ToLowerInvariant();
        Assert.Equal(expected, signature);
        var envelope = JsonDocument.Parse(body).RootElement;
        Assert.Equal("champselect.started", envelope.GetProperty("event").GetString());
        Assert.False(envelope.GetProperty("isMock").GetBoolean());
    }
}
