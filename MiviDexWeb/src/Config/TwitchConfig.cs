using System;
using MiviDex.Common.Config;

namespace MiviDex.Web.Config;

/// <summary>
/// Where Twitch is reached: its Helix API, its OAuth endpoints and its IRC chat server (WebSocket).
/// </summary>
[ConfigFile(FileName = "Twitch")]
[ConfigFileVersion("1.0")]
public class TwitchConfig : ConfigFile
{
    public override void UpdateFileVersion(Version previous)
    {
    }

    public string HelixUrl { get; set; } = "https://api.twitch.tv/helix";
    public string OAuthUrl { get; set; } = "https://id.twitch.tv/oauth2";
    public string ChatUrl { get; set; } = "wss://irc-ws.chat.twitch.tv:443";
}
