/*
 * Exposes remote caster session control over RPC: starting and stopping a session tied to a
 * password-protected Broadcast Server room, per-profile access keys, visibility toggles,
 * auto-start and member kicks. The public methods that change settings check the OBS feature
 * first, update CastermodeConfig or ServerConnectionConfig, and StartSession and the visibility
 * and profile setters then work through CasterRemoteBridge so connected clients see the change.
 * Every status reply is assembled by BuildStatus from the bridge's current room name plus config,
 * so invite links exist only while a session is active. Key revocation and kicks serialize their
 * argument objects and send them as raw calls through the hub connection's RPC client.
 */
using System.Security.Cryptography;
using MiviDex.Common.Config;
using MiviDex.Common.Hotkey;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts.Generated;
using MiviDex.Web.Dtos;
using MiviDex.Web.Services;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;

namespace MiviDex.Web.Rpc;

public partial class CasterSessionStatusDto : IRpcSerializable<CasterSessionStatusDto>
{
    public bool Active { get; set; }
    public bool Entitled { get; set; }
    public string RoomName { get; set; } = "";
    public string InviteUrl { get; set; } = "";
    /// <summary>
    /// Same as InviteUrl with the room password appended as a pw query parameter, or identical to
    /// InviteUrl when the password is empty.
    /// </summary>
    public string InviteUrlWithPassword { get; set; } = "";
    public string Password { get; set; } = "";
    /// <summary>
    /// BuildStatus and Failure always fill this from config, falling back to all-true defaults.
    /// </summary>
    public CasterRemoteVisibilityDto? Visibility { get; set; }
    public string Error { get; set; } = "";
    public bool AutoStart { get; set; }
    public CasterAccessProfileDto[] Profiles { get; set; } = [];
}

[RpcTable]
public partial class CasterAccessProfileDto : IRpcSerializable<CasterAccessProfileDto>
{
    public string ProfileId { get; set; } = "";
    public string Name { get; set; } = "";
    public string AccessKey { get; set; } = "";
    public bool ShowRoster { get; set; } = true;
    public bool ShowEventFeed { get; set; } = true;
    public bool ShowTeamfightTools { get; set; } = true;
    public bool ShowPostgame { get; set; } = true;
    /// <summary>
    /// Empty when no session is active, because BuildProfiles gets a null invite then.
    /// </summary>
    public string InviteUrl { get; set; } = "";
    public string InviteUrlWithPassword { get; set; } = "";
}

[RpcTable]
public partial class CasterRemoteVisibilityDto : IRpcSerializable<CasterRemoteVisibilityDto>
{
    public bool ShowRoster { get; set; } = true;
    public bool ShowEventFeed { get; set; } = true;
    public bool ShowTeamfightTools { get; set; } = true;
    public bool ShowPostgame { get; set; } = true;
}

public class CasterRemoteRpcImpl(
    ILogger<CasterRemoteRpcImpl> logger,
    HubConnectionService hubConnection,
    ServerRpcImpl serverRpc,
    CasterRemoteBridge bridge,
    GameDataFeedBridge gameDataFeedBridge,
    ServerConnectionConfig config,
    CastermodeConfig castermodeConfig,
    IRpcSerializerProvider serializer,
    IFeatureProvider featureProvider
) : ICasterRemoteRpc
{
    /// <summary>
    /// Draws 16 random bytes and renders them as 32 lowercase hex characters.
    /// </summary>
    private static string GenerateAccessKey() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    public Task<CasterSessionStatusDto> Status() => Task.FromResult(BuildStatus());

    public async Task<CasterSessionStatusDto> StartSession()
    {
        if (!featureProvider.HasFeature(Feature.OBS))
        {
            return Failure(entitled: false, error: "Remote caster access requires the Pro tier");
        }

        // Calling StartSession again while a session runs just reports the current status, so
        // repeated calls are harmless.
        if (bridge.IsSessionActive)
        {
            return BuildStatus();
        }

        if (!hubConnection.IsConnected)
        {
            await hubConnection.ConnectAsync(config.ServerUrl);
            if (!hubConnection.IsConnected)
            {
                return Failure(entitled: true, error: "Could not connect to the Broadcast Server");
            }
        }

        // Prefers the room the client is in now, falling back to the last room saved in config.
        var roomName = serverRpc.CurrentJoinedRoomName ?? config.LastRoomName;
        if (roomName is null)
        {
            return Failure(entitled: true, error: "Join a named, password-protected room before starting a remote caster session.");
        }

        // The password always comes from config, even when the room name came from the live join.
        var password = config.LastRoomPassword;
        if (string.IsNullOrEmpty(password))
        {
            return Failure(entitled: true, error: "The current room has no password. Leave it and start the caster session again, or re-create the room with a password.");
        }

        // Rejoins with the saved password when the chosen room is not the one currently joined, so
        // the session is started on a room the client is actually in.
        if (serverRpc.CurrentJoinedRoomName != roomName)
        {
            await serverRpc.JoinRoom(roomName, password, null, true);
        }

        if (!await bridge.StartSessionAsync(roomName))
        {
            return Failure(entitled: true, error: "Failed to start the caster session");
        }

        // Best effort: the caster session works without the game-data feed.
        try
        {
            // A false return and a thrown exception are both only logged; the caster session
            // already started and the status below still reports it as active.
            if (!await gameDataFeedBridge.StartSessionAsync(roomName))
            {
                logger.LogWarning("[CasterRemote] Game-data feed failed to start for room {RoomName}", roomName);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "[CasterRemote] Game-data feed failed to start for room {RoomName}", roomName);
        }

        return BuildStatus();
    }

    public async Task StopSession()
    {
        // The game-data feed is stopped before the caster bridge, the reverse of the start order.
        await gameDataFeedBridge.StopSessionAsync();
        await bridge.StopSessionAsync();
    }

    public Task<CasterSessionStatusDto> SetCasterAutoStart(bool enabled)
    {
        if (!featureProvider.HasFeature(Feature.OBS))
        {
            throw RpcException.Unauthorized("Remote caster access requires the Pro tier");
        }

        config.AutoStartRemoteCaster = enabled;
        // The flag is persisted immediately so it survives a restart.
        ConfigUtils.SaveConfig(config);
        logger.LogInformation("[CasterRemote] Auto-start on launch set to {Enabled}", enabled);
        return Task.FromResult(BuildStatus());
    }

    /// <summary>
    /// Failure replies leave Active false and list profiles without invite links, but still carry
    /// visibility and auto-start so the panel can render its settings.
    /// </summary>
    private CasterSessionStatusDto Failure(bool entitled, string error) =>
        new() { Entitled = entitled, Error = error, Visibility = BuildVisibility(), AutoStart = config.AutoStartRemoteCaster, Profiles = BuildProfiles(null, "") };

    public Task<CasterSessionStatusDto> SetCasterVisibility(CasterRemoteVisibilityDto visibility)
    {
        if (!featureProvider.HasFeature(Feature.OBS))
        {
            throw RpcException.Unauthorized("Remote caster access requires the Pro tier");
        }

        castermodeConfig.SetRemoteVisibility(new CastermodeConfig.RemoteCasterVisibility
        {
            ShowRoster = visibility.ShowRoster,
            ShowEventFeed = visibility.ShowEventFeed,
            ShowTeamfightTools = visibility.ShowTeamfightTools,
            ShowPostgame = visibility.ShowPostgame,
        });

        bridge.SchedulePublish();
        logger.LogInformation(
            "[CasterRemote] Remote visibility updated: roster={Roster} eventFeed={EventFeed} teamfight={Teamfight} postgame={Postgame}",
            visibility.ShowRoster, visibility.ShowEventFeed, visibility.ShowTeamfightTools, visibility.ShowPostgame);
        return Task.FromResult(BuildStatus());
    }

    public async Task<CasterSessionStatusDto> SetCasterProfiles(CasterAccessProfileDto[] profiles)
    {
        if (!featureProvider.HasFeature(Feature.OBS))
        {
            throw RpcException.Unauthorized("Remote caster access requires the Pro tier");
        }

        // Keys are captured before the new list is stored, so the difference taken after saving
        // yields exactly the keys that disappeared.
        var previousKeys = (castermodeConfig.RemoteProfiles ?? []).Select(profile => profile.AccessKey).ToHashSet(StringComparer.Ordinal);
        // Blank ids become "profile-" plus a 32-character GUID, blank names become "Profile", and
        // blank keys get a fresh random key. A supplied key is kept unchanged, so links already
        // handed out for an existing profile keep working.
        var resolved = profiles.Select(profile => new CastermodeConfig.CasterAccessProfile
        {
            ProfileId = string.IsNullOrWhiteSpace(profile.ProfileId) ? $"profile-{Guid.NewGuid():N}" : profile.ProfileId,
            Name = string.IsNullOrWhiteSpace(profile.Name) ? "Profile" : profile.Name.Trim(),
            AccessKey = string.IsNullOrWhiteSpace(profile.AccessKey) ? GenerateAccessKey() : profile.AccessKey,
            ShowRoster = profile.ShowRoster,
            ShowEventFeed = profile.ShowEventFeed,
            ShowTeamfightTools = profile.ShowTeamfightTools,
            ShowPostgame = profile.ShowPostgame,
        }).ToList();

        castermodeConfig.SetRemoteProfiles(resolved);

        // Deleted profiles: revoke their keys so anyone holding an old link is pushed out.
        previousKeys.ExceptWith(resolved.Select(profile => profile.AccessKey));
        // Each revocation is tried separately; one failure is logged and the rest still run.
        foreach (var accessKey in previousKeys)
        {
            try
            {
                await RevokeAccessKeyAsync(accessKey);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "[CasterRemote] Failed to revoke a deleted access profile on the server");
            }
        }

        bridge.SchedulePublish();
        // The revoked count is the number of removed keys, including any whose revocation failed
        // or was skipped.
        logger.LogInformation("[CasterRemote] Remote access profiles updated: {Count} profile(s), {Revoked} revoked", resolved.Count, previousKeys.Count);
        return BuildStatus();
    }

    private async Task RevokeAccessKeyAsync(string accessKey)
    {
        // Without an active session room or a connected RPC client there is nothing to revoke on
        // the server, so the call returns quietly.
        var roomName = bridge.CurrentRoomName;
        var call = hubConnection.RpcClient;
        if (roomName is null || call is null)
        {
            return;
        }

        var request = new RevokeAccessKey_Args { RoomName = roomName, AccessKey = accessKey };
        var argsBytes = serializer.Serialize(request).ToArrayAndDispose();
        await call.CallRawAsync("caster.revoke_access_key", argsBytes);
    }

    public async Task Kick(string memberId)
    {
        var roomName = bridge.CurrentRoomName;
        if (roomName is null)
        {
            throw RpcException.BadRequest("No caster session active");
        }

        // A missing client surfaces as a 503 rather than the 400 used for a missing session.
        var call = hubConnection.RpcClient ?? throw new RpcException(503, "Not connected to server");
        var request = new RoomKickArgs { RoomName = roomName, MemberId = memberId };
        var argsBytes = serializer.Serialize(request).ToArrayAndDispose();
        await call.CallRawAsync("room.kick", argsBytes);
        logger.LogInformation("[CasterRemote] Kicked member {MemberId} from room {RoomName}", memberId, roomName);
    }

    private CasterSessionStatusDto BuildStatus()
    {
        var entitled = featureProvider.HasFeature(Feature.OBS);
        var visibility = BuildVisibility();

        // The bridge's room name is the single signal for whether a session is active.
        var roomName = bridge.CurrentRoomName;
        if (roomName is null)
        {
            return new CasterSessionStatusDto { Active = false, Entitled = entitled, Visibility = visibility, AutoStart = config.AutoStartRemoteCaster, Profiles = BuildProfiles(null, "") };
        }

        // A null saved password is treated as empty, which leaves the password-bearing link equal
        // to the plain one.
        var password = config.LastRoomPassword ?? "";
        var baseUrl = DeriveCasterBaseUrl(config.ServerUrl);
        // The room name is escaped so spaces or symbols survive inside the fragment's query; an
        // unparseable server URL yields an empty base and a link starting at "/#/join".
        var invite = $"{baseUrl}/#/join?room={Uri.EscapeDataString(roomName)}";

        return new CasterSessionStatusDto
        {
            Active = true,
            Entitled = entitled,
            RoomName = roomName,
            InviteUrl = invite,
            InviteUrlWithPassword = password.Length > 0 ? $"{invite}&pw={Uri.EscapeDataString(password)}" : invite,
            Password = password,
            Visibility = visibility,
            AutoStart = config.AutoStartRemoteCaster,
            Profiles = BuildProfiles(invite, password),
        };
    }

    /// <summary>Builds the multi-profile access list; the invite links embed the profile key.</summary>
    private CasterAccessProfileDto[] BuildProfiles(string? invite, string password) =>
        (castermodeConfig.RemoteProfiles ?? []).Select(profile =>
        {
            // For invite ".../#/join?room=A" and key "k1", the profile link becomes
            // ".../#/join?room=A&key=k1"; with password "p" the second link adds "&pw=p".
            var profileInvite = invite is null ? "" : $"{invite}&key={Uri.EscapeDataString(profile.AccessKey)}";
            return new CasterAccessProfileDto
            {
                ProfileId = profile.ProfileId,
                Name = profile.Name,
                AccessKey = profile.AccessKey,
                ShowRoster = profile.ShowRoster,
                ShowEventFeed = profile.ShowEventFeed,
                ShowTeamfightTools = profile.ShowTeamfightTools,
                ShowPostgame = profile.ShowPostgame,
                InviteUrl = profileInvite,
                InviteUrlWithPassword = profileInvite.Length > 0 && password.Length > 0 ? $"{profileInvite}&pw={Uri.EscapeDataString(password)}" : profileInvite,
            };
        }).ToArray();

    private CasterRemoteVisibilityDto BuildVisibility()
    {
        // Missing visibility config falls back to a new RemoteCasterVisibility, mirroring the
        // all-true defaults of the DTO.
        var visibility = castermodeConfig.RemoteVisibility ?? new CastermodeConfig.RemoteCasterVisibility();
        return new CasterRemoteVisibilityDto
        {
            ShowRoster = visibility.ShowRoster,
            ShowEventFeed = visibility.ShowEventFeed,
            ShowTeamfightTools = visibility.ShowTeamfightTools,
            ShowPostgame = visibility.ShowPostgame,
        };
    }

    /// <summary>
    /// Derives the remote caster website base (".../caster") from the configured server URL:
    /// ws(s)://host[:port] -> (http|https)://host[:port]/caster (https for anything but an explicit
    /// loopback ws connection; the port is kept only for loopback).
    /// </summary>
    internal static string DeriveCasterBaseUrl(string serverUrl)
    {
        if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out var server))
        {
            // An unparseable URL gives an empty base rather than throwing.
            return "";
        }

        var isLoopback = server.IsLoopback;
        // A wss URL on a loopback host still maps to https; only a plain ws loopback URL maps to
        // http.
        var scheme = isLoopback && server.Scheme == "ws" ? "http" : "https";
        var port = isLoopback && !server.IsDefaultPort ? $":{server.Port}" : "";
        return $"{scheme}://{server.Host}{port}/caster";
    }
}
