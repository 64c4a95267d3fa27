using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Web.Config;

namespace MiviDex.Tests.Host;

/// <summary>
/// Twitch on a free loopback port: the token check, Helix polls and predictions, and the IRC chat
/// server on a WebSocket. It keeps one poll, answers with it, and records the calls it got.
/// </summary>
public sealed class LoopbackTwitch : IAsyncDisposable
{
    private WebApplication _app = null!;
    private WebSocket? _chat;
    /// <summary>
    /// Continuations run asynchronously, so a test awaiting Joined does not run inside the chat
    /// receive loop.
    /// </summary>
    private readonly TaskCompletionSource _joined = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public JsonObject? Poll { get; set; }
    public JsonNode? CreatePollBody { get; private set; }
    public ConcurrentQueue<string> Authorizations { get; } = new();
    public ConcurrentQueue<string> ChatLines { get; } = new();
    /// <summary>
    /// Status and body the create-prediction call answers with.
    /// </summary>
    public (int Status, string Body) PredictionAnswer { get; set; } = (200, """{"data":[]}""");
    public int ValidateStatus { get; set; } = 200;
    /// <summary>
    /// Status and body the token call (code exchange or refresh) answers with.
    /// </summary>
    public (int Status, string Body) TokenAnswer { get; set; } = (400, """{"message":"Invalid refresh token"}""");
    public Task Joined => _joined.Task;
    public TwitchConfig Config { get; private set; } = null!;

    public static async Task<LoopbackTwitch> StartAsync()
    {
        var twitch = new LoopbackTwitch();
        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 lets the system pick a free port; the bound address is read back after start.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        twitch._app = builder.Build();
        twitch._app.UseWebSockets();
        twitch._app.MapGet("/oauth2/validate", () => Results.StatusCode(twitch.ValidateStatus));
        twitch._app.MapPost("/oauth2/token", () =>
            Results.Text(twitch.TokenAnswer.Body, "application/json", statusCode: twitch.TokenAnswer.Status));
        twitch._app.MapGet("/helix/users", () =>
            Results.Text("""{"data":[{"id":"broadcaster-1","display_name":"Streamer"}]}""", "application/json"));
        // The cast picks the Delegate overload so the returned IResult is written; bound as a
        // RequestDelegate the result would be ignored.
        twitch._app.MapPost("/helix/polls", (Delegate)twitch.CreatePoll);
        twitch._app.MapGet("/helix/polls", (HttpContext context) =>
        {
            // Records the Authorization header of each poll read, so tests can check which token
            // was used.
            twitch.Authorizations.Enqueue(context.Request.Headers.Authorization.ToString());
            // A JsonNode can have only one parent, so a clone goes into the response and Poll
            // stays free to edit.
            return Results.Json(new JsonObject { ["data"] = new JsonArray(twitch.Poll?.DeepClone()) });
        });
        twitch._app.MapPost("/helix/predictions", () =>
            Results.Text(twitch.PredictionAnswer.Body, "application/json", statusCode: twitch.PredictionAnswer.Status));
        twitch._app.Map("/chat", twitch.Chat);
        await twitch._app.StartAsync();
        var address = twitch._app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        twitch.Config = new TwitchConfig
        {
            HelixUrl = address + "/helix",
            OAuthUrl = address + "/oauth2",
            ChatUrl = address.Replace("http://", "ws://") + "/chat"
        };
        return twitch;
    }

    private async Task<IResult> CreatePoll(HttpContext context)
    {
        Authorizations.Enqueue(context.Request.Headers.Authorization.ToString());
        CreatePollBody = await JsonNode.ParseAsync(context.Request.Body);
        var choices = new JsonArray();
        var i = 0;
        foreach (var choice in CreatePollBody!["choices"]!.AsArray())
        {
            // Choices are numbered from 1 in request order: choice-1, choice-2, ...
            choices.Add(new JsonObject { ["id"] = $"choice-{++i}", ["title"] = choice!["title"]!.GetValue<string>(), ["votes"] = 0 });
        }

        Poll = new JsonObject
        {
            ["id"] = "poll-42",
            ["title"] = CreatePollBody["title"]!.GetValue<string>(),
            ["choices"] = choices,
            ["status"] = "ACTIVE",
            ["duration"] = CreatePollBody["duration"]!.GetValue<int>(),
            ["started_at"] = "2026-01-01T12:00:00Z"
        };
        return Results.Json(new JsonObject { ["data"] = new JsonArray(Poll.DeepClone()) });
    }

    private async Task Chat(HttpContext context)
    {
        // Only the latest chat socket is kept; SendChatAsync writes to it.
        _chat = await context.WebSockets.AcceptWebSocketAsync();
        var buffer = new byte[4096];
        while (true)
        {
            WebSocketReceiveResult result;
            try
            {
                result = await _chat.ReceiveAsync(buffer, CancellationToken.None);
            }
            catch (WebSocketException)
            {
                // A socket dropped without a close handshake ends the loop quietly.
                return;
            }

            if (result.MessageType == WebSocketMessageType.Close)
            {
                // The client's close is answered with our own, completing the handshake.
                await _chat.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                return;
            }

            // Each receive becomes one ChatLines entry, up to 4096 bytes.
            var line = Encoding.UTF8.GetString(buffer, 0, result.Count);
            ChatLines.Enqueue(line);
            // The first JOIN line completes Joined; later ones change nothing.
            if (line.StartsWith("JOIN "))
            {
                _joined.TrySetResult();
            }
        }
    }

    /// <summary>
    /// Sends chat messages as Twitch does: one PRIVMSG line each, with the sender's id in the tags.
    /// </summary>
    public Task SendChatAsync(string channel, params (string UserId, string Login, string Text)[] messages)
    {
        var lines = messages.Select(m =>
            $"@badge-info=;color=#FF0000;display-name={m.Login};user-id={m.UserId} :{m.Login}!{m.Login}@{m.Login}.tmi.twitch.tv PRIVMSG #{channel} :{m.Text}");
        // All lines go in one text frame, each ending in CRLF, the last one included.
        return _chat!.SendAsync(Encoding.UTF8.GetBytes(string.Join("\r\n", lines) + "\r\n"), WebSocketMessageType.Text, true,
            CancellationToken.None);
    }

    /// <summary>
    /// Disposing the app stops the server and frees the port.
    /// </summary>
    public async ValueTask DisposeAsync() => await _app.DisposeAsync();
}
