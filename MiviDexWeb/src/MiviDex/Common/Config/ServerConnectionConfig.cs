namespace MiviDex.Common.Config;

/// <summary>
/// The connection to the broadcast server: its address (empty until the user sets one), whether to
/// connect at start, the last room joined and the remote features to start with it.
/// </summary>
[ConfigFile(FileName = "ServerConnection")]
[ConfigFileVersion("1.0")]
public class ServerConnectionConfig : IConfigFile
{
    private readonly object _sync = new();

    public Version FileVersion { get; set; } = new(1, 0);

    public string ServerUrl { get; set; } = "";
    public string? LastServerUrl { get; set; }
    public bool AutoConnect { get; set; }

    public string? LastRoomName { get; set; }
    public string? LastRoomPassword { get; set; }
    public string? MemberDisplayName { get; set; }

    /// <summary>
    /// This install's id in rooms; created once by EnsureRoomSessionId and kept.
    /// </summary>
    public string? RoomSessionId { get; set; }

    public bool AutoStartRemoteCaster { get; set; }
    public bool AutoStartRemoteBrush { get; set; }

    /// <summary>
    /// Bearer key for the server's debug endpoints; none unless set.
    /// </summary>
    public string? DebugApiKey { get; set; }

    public void UpdateFileVersion(Version previous)
    {
    }

    /// <summary>
    /// Returns the room session id, creating and saving one on first use.
    /// </summary>
    public string EnsureRoomSessionId()
    {
        lock (_sync)
        {
            if (string.IsNullOrEmpty(RoomSessionId))
            {
                RoomSessionId = Guid.NewGuid().ToString("N");
                ConfigUtils.SaveConfig(this);
            }
            return RoomSessionId;
        }
    }
}
