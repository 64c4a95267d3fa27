// Stand-in for the maker's Farsight.BBObject library (not served): the stream textures of the renderer
// in the game's injected module, the WebRTC peer that decodes a pushed (WHIP) or pulled (WHEP) video
// into a scene asset. The renderer is a host and is not rebuilt: it answers only while the game is
// connected (LeagueConnector), gathers no ICE candidates and moves no media, so a negotiated session
// stays "Connecting". The SDP negotiation is done for real: codec, directions, DTLS roles, ICE
// credentials and the certificate fingerprint come from the offer and from this peer.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Farsight.BBObject;

public static class StreamTextureConnector
{
    /// <summary>The video codecs the renderer decodes into a texture, in its order of preference.</summary>
    private static readonly string[] DecodableCodecs = ["H264", "VP8", "VP9", "AV1"];

    private static readonly ConcurrentDictionary<string, Session> _sessions = new();
    private static readonly Lazy<string> _fingerprint = new(CreateFingerprint);

    /// <summary>The renderer's reply to an SDP step; SDPAnswer carries its local description.</summary>
    public sealed class SDPResult
    {
        public bool Success { get; init; }
        public string? SDPAnswer { get; init; }
        public string? Error { get; init; }
    }

    public sealed class StreamStatusResult
    {
        public string State { get; init; } = "Idle";
        public string? Error { get; init; }
        public string Codec { get; init; } = "";
        public uint Width { get; init; }
        public uint Height { get; init; }
        public ulong LastFrameUnixMs { get; init; }
    }

    private sealed class Session(string localDescription, string? codec)
    {
        public string LocalDescription { get; } = localDescription;
        public string? Codec { get; set; } = codec;
    }

    /// <summary>
    /// WHIP: answers the encoder's offer. The first video section that sends a decodable codec is
    /// taken (receive only); every other section is rejected with port 0.
    /// </summary>
    public static Task<SDPResult?> SendSDPOfferAsync(string assetName, string sdpOffer, string? iceServersJson = null)
    {
        if (!RendererConnected()) return Fail("renderer not connected");
        var offer = SessionDescription.Parse(sdpOffer);
        if (offer is null) return Fail("The SDP offer is malformed.");

        var (ufrag, pwd) = NewIceCredentials();
        var media = new StringBuilder();
        var bundle = new List<string>();
        string? codec = null;
        foreach (var section in offer.Media)
        {
            var payloadType = codec is null && section.Kind == "video" && section.Direction is "sendonly" or "sendrecv"
                ? section.Formats.FirstOrDefault(pt => DecodableCodecs.Contains(section.CodecOf(pt), StringComparer.OrdinalIgnoreCase))
                : null;
            if (payloadType is null)
            {
                media.Append($"m={section.Kind} 0 {section.Protocol} {section.Formats[0]}\r\nc=IN IP4 0.0.0.0\r\n");
                if (section.Mid is { } rejectedMid) media.Append($"a=mid:{rejectedMid}\r\n");
                continue;
            }
            if (offer.Attribute(section, "ice-ufrag") is null || offer.Attribute(section, "ice-pwd") is null
                || offer.Attribute(section, "fingerprint") is null)
                return Fail("The SDP offer has no ICE credentials or DTLS fingerprint.");

            codec = section.CodecOf(payloadType)!;
            // The retransmission format that repairs the chosen codec goes along with it.
            var formats = section.Formats
                .Where(pt => pt == payloadType || section.FormatAttributes("fmtp", pt).Contains($"apt={payloadType}"))
                .ToList();
            media.Append($"m=video 9 {section.Protocol} {string.Join(' ', formats)}\r\nc=IN IP4 0.0.0.0\r\n");
            if (section.Mid is { } mid)
            {
                media.Append($"a=mid:{mid}\r\n");
                bundle.Add(mid);
            }
            // The answerer takes the DTLS role the offerer leaves it: passive unless the offer is.
            var setup = offer.Attribute(section, "setup") == "passive" ? "active" : "passive";
            media.Append($"a=ice-ufrag:{ufrag}\r\na=ice-pwd:{pwd}\r\na=fingerprint:sha-256 {_fingerprint.Value}\r\n");
            media.Append($"a=setup:{setup}\r\na=recvonly\r\n");
            if (section.Attributes.Contains("rtcp-mux")) media.Append("a=rtcp-mux\r\n");
            foreach (var pt in formats)
            {
                foreach (var name in new[] { "rtpmap", "fmtp", "rtcp-fb" })
                    foreach (var value in section.FormatAttributes(name, pt))
                        media.Append($"a={name}:{pt} {value}\r\n");
            }
        }
        if (codec is null) return Fail("The SDP offer sends no video the renderer can decode.");

        var answer = SessionHeader() + (bundle.Count > 0 ? $"a=group:BUNDLE {string.Join(' ', bundle)}\r\n" : "") + media;
        _sessions[assetName] = new Session(answer, codec);
        return Task.FromResult<SDPResult?>(new SDPResult { Success = true, SDPAnswer = answer });
    }

    /// <summary>
    /// WHEP: the renderer offers to receive one video section in any decodable codec. The offer is
    /// returned in SDPAnswer; the remote answer is applied with ApplySDPAnswerAsync.
    /// </summary>
    public static Task<SDPResult?> CreateSDPOfferAsync(string assetName)
    {
        if (!RendererConnected()) return Fail("renderer not connected");
        var (ufrag, pwd) = NewIceCredentials();
        var payloadTypes = Enumerable.Range(96, DecodableCodecs.Length).ToList();
        var offer = new StringBuilder(SessionHeader())
            .Append("a=group:BUNDLE 0\r\n")
            .Append($"m=video 9 UDP/TLS/RTP/SAVPF {string.Join(' ', payloadTypes)}\r\nc=IN IP4 0.0.0.0\r\n")
            .Append($"a=mid:0\r\na=ice-ufrag:{ufrag}\r\na=ice-pwd:{pwd}\r\na=fingerprint:sha-256 {_fingerprint.Value}\r\n")
            .Append("a=setup:actpass\r\na=recvonly\r\na=rtcp-mux\r\n");
        for (var i = 0; i < DecodableCodecs.Length; i++)
        {
            offer.Append($"a=rtpmap:{payloadTypes[i]} {DecodableCodecs[i]}/90000\r\n");
            if (DecodableCodecs[i] == "H264")
                offer.Append($"a=fmtp:{payloadTypes[i]} level-asymmetry-allowed=1;packetization-mode=1;profile-level-id=42e01f\r\n");
            offer.Append($"a=rtcp-fb:{payloadTypes[i]} nack\r\na=rtcp-fb:{payloadTypes[i]} nack pli\r\n");
        }
        _sessions[assetName] = new Session(offer.ToString(), null);
        return Task.FromResult<SDPResult?>(new SDPResult { Success = true, SDPAnswer = offer.ToString() });
    }

    /// <summary>
    /// Takes the remote answer to the renderer's own offer: it must accept the video section (a
    /// port, a sending direction, ICE credentials and a fingerprint) with a codec that was offered.
    /// </summary>
    public static Task<bool> ApplySDPAnswerAsync(string assetName, string sdpAnswer)
    {
        if (!RendererConnected() || !_sessions.TryGetValue(assetName, out var session) || session.Codec is not null)
            return Task.FromResult(false);
        var offer = SessionDescription.Parse(session.LocalDescription)!;
        var answer = SessionDescription.Parse(sdpAnswer);
        var video = answer?.Media.FirstOrDefault(m => m.Kind == "video" && m.Port != "0");
        if (answer is null || video is null || video.Direction is not ("sendonly" or "sendrecv")
            || answer.Attribute(video, "ice-ufrag") is null || answer.Attribute(video, "ice-pwd") is null
            || answer.Attribute(video, "fingerprint") is null)
            return Task.FromResult(false);

        var offered = offer.Media[0];
        var codec = video.Formats.Select(video.CodecOf)
            .FirstOrDefault(name => name is not null && offered.Formats.Any(pt => string.Equals(offered.CodecOf(pt), name, StringComparison.OrdinalIgnoreCase)));
        if (codec is null) return Task.FromResult(false);
        session.Codec = codec;
        return Task.FromResult(true);
    }

    public static Task CloseSessionAsync(string assetName)
    {
        _sessions.TryRemove(assetName, out _);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Null while no renderer is connected. An open session is "Negotiating" until its answer is
    /// in, then "Connecting": the stand-in receives no frames.
    /// </summary>
    public static Task<StreamStatusResult?> GetStatusAsync(string assetName)
    {
        if (!RendererConnected()) return Task.FromResult<StreamStatusResult?>(null);
        var status = _sessions.TryGetValue(assetName, out var session)
            ? new StreamStatusResult { State = session.Codec is null ? "Negotiating" : "Connecting", Codec = session.Codec ?? "" }
            : new StreamStatusResult();
        return Task.FromResult<StreamStatusResult?>(status);
    }

    /// <summary>The renderer lives in the game: its sessions end when the game is gone.</summary>
    private static bool RendererConnected()
    {
        if (LeagueConnector.IsConnected()) return true;
        _sessions.Clear();
        return false;
    }

    private static Task<SDPResult?> Fail(string error) =>
        Task.FromResult<SDPResult?>(new SDPResult { Success = false, Error = error });

    private static string SessionHeader() =>
        $"v=0\r\no=- {RandomNumberGenerator.GetInt32(int.MaxValue)} 2 IN IP4 127.0.0.1\r\ns=-\r\nt=0 0\r\n";

    /// <summary>ICE credentials of RFC 8839 length: a 8-character ufrag, a 32-character password.</summary>
    private static (string Ufrag, string Pwd) NewIceCredentials() =>
        (Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant(),
         Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant());

    /// <summary>The SHA-256 fingerprint of the renderer's self-signed DTLS certificate.</summary>
    private static string CreateFingerprint()
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest("CN=stream-texture", key, HashAlgorithmName.SHA256);
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        return string.Join(':', Convert.ToHexString(SHA256.HashData(certificate.RawData)).Chunk(2).Select(pair => new string(pair)));
    }
}
