using System.Net;
using System.Text;
using Farsight;
using Farsight.Auth;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Auth.Config;
using MiviDex.Tests.Ingame;
using MiviDex.Web.Controllers;
using MiviDex.Web.Services.StreamTextures;

namespace MiviDex.Tests.Streams;

/// <summary>
/// /api/streams/whip served by StreamTextureController with the session service the host registers;
/// the renderer is the game's stand-in, connected by the test.
/// </summary>
[Collection(LeagueConnectorCollection.Name)]
public sealed class StreamTextureWhipTests : IAsyncLifetime
{
    // An encoder's offer: H264 with its retransmission format and VP8 on video, Opus on audio.
    private const string Offer =
        "v=0\r\no=- 4611731400430051336 2 IN IP4 127.0.0.1\r\ns=-\r\nt=0 0\r\na=group:BUNDLE 0 1\r\n" +
        "m=audio 9 UDP/TLS/RTP/SAVPF 111\r\nc=IN IP4 0.0.0.0\r\na=mid:0\r\na=sendonly\r\na=rtpmap:111 opus/48000/2\r\n" +
        "a=ice-ufrag:EsAw\r\na=ice-pwd:bP+XJMM09aR8AiX1jdukzR6Y\r\na=fingerprint:sha-256 0F:74:31:25:CB:A2:13:EC\r\na=setup:actpass\r\n" +
        "m=video 9 UDP/TLS/RTP/SAVPF 96 102 103\r\nc=IN IP4 0.0.0.0\r\na=mid:1\r\na=sendonly\r\na=rtcp-mux\r\n" +
        "a=ice-ufrag:EsAw\r\na=ice-pwd:bP+XJMM09aR8AiX1jdukzR6Y\r\na=fingerprint:sha-256 0F:74:31:25:CB:A2:13:EC\r\na=setup:actpass\r\n" +
        "a=rtpmap:96 FOO/90000\r\na=rtpmap:102 H264/90000\r\na=fmtp:102 packetization-mode=1;profile-level-id=42e01f\r\n" +
        "a=rtcp-fb:102 nack pli\r\na=rtpmap:103 rtx/90000\r\na=fmtp:103 apt=102\r\n";

    /// <summary>
    /// Assigned in InitializeAsync, which xUnit runs before each test.
    /// </summary>
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        // The test assembly is the entry point here, so the controller's assembly must be added
        // for StreamTextureController to be found.
        builder.Services.AddControllers().AddApplicationPart(typeof(StreamTextureController).Assembly);
        builder.Services.AddHttpClient();
        builder.Services.AddSingleton(new CredentialsConfig());
        // Resolves to the same CredentialsConfig singleton; a new one grants no Pro feature, which
        // the Forbidden check below relies on.
        builder.Services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        builder.Services.AddSingleton<StreamTextureSessionService>();
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
        // Connected per test and disconnected in DisposeAsync.
        LeagueConnector.Connect();
    }

    public async Task DisposeAsync()
    {
        LeagueConnector.Disconnect();
        await _app.DisposeAsync();
    }

    private Task<HttpResponseMessage> PostOffer(string url) =>
        _client.PostAsync(url, new StringContent(Offer, Encoding.UTF8, "application/sdp"));

    [Fact]
    public async Task Whip_offer_is_answered_listed_and_closed()
    {
        var sessions = _app.Services.GetRequiredService<StreamTextureSessionService>();
        var url = sessions.CreateWhipEndpoint("intro-cam", proOnly: false);

        var response = await PostOffer(url);
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal(url, response.Headers.Location!.ToString());
        Assert.Equal("application/sdp", response.Content.Headers.ContentType!.MediaType);
        var answer = await response.Content.ReadAsStringAsync();
        // Audio is refused; video is received in H264 with its retransmission format, as the
        // passive DTLS side, under this peer's own ICE credentials.
        Assert.Contains("a=group:BUNDLE 1\r\n", answer);
        // Port 0 in the answer's m-line rejects the audio section.
        Assert.Contains("m=audio 0 UDP/TLS/RTP/SAVPF 111\r\n", answer);
        // Payload type 96 from the offer is dropped; only H264 (102) and its retransmission format
        // (103) remain.
        Assert.Contains("m=video 9 UDP/TLS/RTP/SAVPF 102 103\r\n", answer);
        Assert.Contains("a=recvonly\r\na=rtcp-mux\r\na=rtpmap:102 H264/90000\r\n", answer);
        Assert.Contains("a=fmtp:103 apt=102\r\n", answer);
        // The offer says actpass, so the answer takes the passive DTLS role.
        Assert.Contains("a=setup:passive\r\n", answer);
        Assert.DoesNotContain("EsAw", answer);
        // A sha-256 fingerprint is 32 bytes: 31 hex pairs each followed by a colon, then the last
        // pair.
        Assert.Matches("a=fingerprint:sha-256 ([0-9A-F]{2}:){31}[0-9A-F]{2}\r\n", answer);

        var status = await sessions.GetStatusAsync("intro-cam");
        // No peer ever completes ICE here, so the session stays Connecting.
        Assert.Equal(("Connecting", "H264"), (status!.State, status.Codec));

        Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync(url)).StatusCode);
        Assert.Equal("Idle", (await sessions.GetStatusAsync("intro-cam"))!.State);
        // The endpoint is gone after DELETE, so a second offer to the same URL gets 404.
        Assert.Equal(HttpStatusCode.NotFound, (await PostOffer(url)).StatusCode);

        // A Pro stream refuses the free account; a newer endpoint for the asset retires the older.
        var pro = sessions.CreateWhipEndpoint("intro-cam", proOnly: true);
        Assert.Equal(HttpStatusCode.Forbidden, (await PostOffer(pro)).StatusCode);
        sessions.CreateWhipEndpoint("intro-cam", proOnly: false);
        // The older Pro URL is retired once a newer endpoint is created for the same asset.
        Assert.Equal(HttpStatusCode.NotFound, (await PostOffer(pro)).StatusCode);
    }
}
