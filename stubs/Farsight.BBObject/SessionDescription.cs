// Part of the stand-in for the maker's Farsight.BBObject library (not served): the SDP (RFC 8866)
// reading that the renderer's stream-texture peer does before it answers an offer or takes an answer.
namespace Farsight.BBObject;

/// <summary>
/// An SDP read into its session-level attributes and its media sections. ICE credentials, the DTLS
/// fingerprint and setup role may stand at session level; a media section falls back to them.
/// </summary>
internal sealed class SessionDescription
{
    public List<string> SessionAttributes { get; } = [];
    public List<MediaSection> Media { get; } = [];

    public sealed class MediaSection(string kind, string port, string protocol, List<string> formats)
    {
        public string Kind { get; } = kind;
        public string Port { get; } = port;
        public string Protocol { get; } = protocol;
        public List<string> Formats { get; } = formats;
        public List<string> Attributes { get; } = [];

        public string? Mid => Attribute("mid");

        /// <summary>sendrecv when the section names no direction (RFC 3264).</summary>
        public string Direction =>
            Attributes.FirstOrDefault(a => a is "sendrecv" or "sendonly" or "recvonly" or "inactive") ?? "sendrecv";

        public string? Attribute(string name) =>
            Attributes.FirstOrDefault(a => a.StartsWith(name + ":", StringComparison.Ordinal))?[(name.Length + 1)..];

        /// <summary>The codec name a payload type maps to (a=rtpmap:96 H264/90000 gives H264).</summary>
        public string? CodecOf(string payloadType) =>
            FormatAttributes("rtpmap", payloadType).FirstOrDefault()?.Split('/')[0];

        /// <summary>The values of a=name:&lt;pt&gt; value lines for one payload type.</summary>
        public IEnumerable<string> FormatAttributes(string name, string payloadType) =>
            Attributes
                .Where(a => a.StartsWith($"{name}:{payloadType} ", StringComparison.Ordinal))
                .Select(a => a[(name.Length + payloadType.Length + 2)..]);
    }

    /// <summary>The attribute from the media section, else from the session level.</summary>
    public string? Attribute(MediaSection media, string name) =>
        media.Attribute(name)
        ?? SessionAttributes.FirstOrDefault(a => a.StartsWith(name + ":", StringComparison.Ordinal))?[(name.Length + 1)..];

    /// <summary>
    /// Reads the SDP; null when it is not one (no v=0 first, or an m= line without port, protocol
    /// and format).
    /// </summary>
    public static SessionDescription? Parse(string sdp)
    {
        var lines = sdp.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
        if (lines.Count == 0 || lines[0] != "v=0") return null;

        var description = new SessionDescription();
        MediaSection? current = null;
        foreach (var line in lines)
        {
            if (line.Length < 2 || line[1] != '=') return null;
            var value = line[2..];
            switch (line[0])
            {
                case 'm':
                    var parts = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 4) return null;
                    current = new MediaSection(parts[0], parts[1], parts[2], [.. parts[3..]]);
                    description.Media.Add(current);
                    break;
                case 'a':
                    (current?.Attributes ?? description.SessionAttributes).Add(value);
                    break;
            }
        }
        return description;
    }
}
