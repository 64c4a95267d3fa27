/*
 * Implements the RPC surface for a remote brush session: status, start, stop, auto-start toggle
 * and member kick. Starting checks the feature entitlement and connects to the hub if needed. It
 * then takes a room from the live join or the saved config, requires the saved password, joins if
 * not yet joined, and asks the bridge to start. Status is built from the bridge's current room
 * plus saved config, including invite links derived from the server URL. Start failures come back
 * as a status carrying an error, while auto-start and kick throw RPC exceptions.
 */
using NordeTecIPC.LeagueBroadcast.Commands;
using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Web.Dtos;
using MiviDex.Web.Services;
using Farsight.Auth;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Rpc;

public partial class BrushSessionStatusDto
{
    /// <summary>
    /// True only when the bridge reports a current room; see BuildStatus.
    /// </summary>
    public bool Active { get; set; }
    public bool Entitled { get; set; }
    public string RoomName { get; set; } = "";
    public string InviteUrl { get; set; } = "";
    /// <summary>
    /// InviteUrl with the saved password appended as a pw query parameter, or identical to
    /// InviteUrl when no password is saved.
    /// </summary>
    public string InviteUrlWithPassword { get; set; } = "";
    public string Password { get; set; } = "";
    public string Error { get; set; } = "";
    public bool AutoStart { get; set; }
}

public class BrushRemoteRpcImpl : IBrushRemoteRpc
{
    private readonly ILogger<BrushRemoteRpcImpl> _logger;
    private readonly HubConnectionService _hubConnection;
    private readonly ServerRpcImpl _serverRpc;
    private readonly BrushRemoteBridge _bridge;
    private readonly ServerConnectionConfig _config;
    private readonly IRpcSerializerProvider _serializer;
    private readonly IFeatureProvider _featureProvider;

    const string ProductionHost = "broadcast.service.example";

    public BrushRemoteRpcImpl(
        ILogger<BrushRemoteRpcImpl> logger,
        HubConnectionService hubConnection,
        ServerRpcImpl serverRpc,
        BrushRemoteBridge bridge,
        ServerConnectionConfig config,
        IRpcSerializerProvider serializer,
        IFeatureProvider featureProvider)
    {
        _logger = logger;
        _hubConnection = hubConnection;
        _serverRpc = serverRpc;
        _bridge = bridge;
        _config = config;
        _serializer = serializer;
        _featureProvider = featureProvider;
    }

    public Task<BrushSessionStatusDto> BrushStatus()
    {
        return Task.FromResult(BuildStatus());
    }

    public async Task<BrushSessionStatusDto> StartBrushRemote()
    {
        // Missing entitlement is reported as a failure status here, whereas
        // SetBrushRemoteAutoStart throws for the same case.
        if (!_featureProvider.HasFeature(Feature.BrushingRemote))
            return Failure(entitled: false, "Remote brush control is not part of this plan");

        // Idempotent: already brushing → return current state without a new room.
        if (_bridge.IsSessionActive)
            return BuildStatus();

        if (!_hubConnection.IsConnected)
        {
            // A single connect attempt; success is judged by rechecking IsConnected afterwards.
            await _hubConnection.ConnectAsync(_config.ServerUrl);
            if (!_hubConnection.IsConnected)
                return Failure(entitled: true, "Could not connect to the Broadcast Server");
        }

        // Prefers the room currently joined on the server and falls back to the last room saved in
        // config.
        var roomName = _serverRpc.CurrentJoinedRoomName ?? _config.LastRoomName;
        if (roomName is null)
            return Failure(entitled: true, "Join a named, password-protected room before starting a remote brush session.");

        // The password always comes from saved config, whichever source supplied the room name,
        // and a null or empty one aborts before any join.
        var password = _config.LastRoomPassword;
        if (string.IsNullOrEmpty(password))
            return Failure(entitled: true,
                "The current room has no password. Leave it and start the brush session again, or re-create the room with a password.");

        // Join the room if it isn't joined yet.
        if (_serverRpc.CurrentJoinedRoomName != roomName)
            await _serverRpc.JoinRoom(roomName, password, null, true);

        // The join above happens before the bridge starts, so a false result here still leaves the
        // room joined.
        var started = await _bridge.StartSessionAsync(roomName);
        return started ? BuildStatus() : Failure(entitled: true, "Failed to start the brush session");
    }

    /// <summary>
    /// Failure statuses leave Active false and the room and link fields empty.
    /// </summary>
    private BrushSessionStatusDto Failure(bool entitled, string error) => new()
    {
        Entitled = entitled,
        Error = error,
        AutoStart = _config.AutoStartRemoteBrush,
    };

    public Task StopBrushRemote()
    {
        return _bridge.StopSessionAsync();
    }

    public Task<BrushSessionStatusDto> SetBrushRemoteAutoStart(bool enabled)
    {
        if (!_featureProvider.HasFeature(Feature.BrushingRemote))
            throw RpcException.Unauthorized("Remote brush control is not part of this plan");
        // The returned status is built after this assignment, so its AutoStart reflects the new
        // value.
        _config.AutoStartRemoteBrush = enabled;
        ConfigUtils.SaveConfig(_config);
        _logger.LogInformation("[BrushRemote] Auto-start on launch set to {Enabled}", enabled);
        return Task.FromResult(BuildStatus());
    }

    public async Task KickBrushMember(string memberId)
    {
        // Only the bridge's current session room can be targeted; the kick goes out as a raw
        // room.kick call with serialized arguments.
        var roomName = _bridge.CurrentRoomName
            ?? throw RpcException.BadRequest("No brush session active");

        var rpc = _hubConnection.RpcClient
            ?? throw new RpcException(503, "Not connected to server");

        var args = new RoomKickArgs { RoomName = roomName, MemberId = memberId };
        var payload = _serializer.Serialize(args).ToArrayAndDispose();
        await rpc.CallRawAsync("room.kick", payload);

        _logger.LogInformation(
            "[BrushRemote] Kicked member {MemberId} from room {RoomName}", memberId, roomName);
    }

    // --- helpers ---

    private BrushSessionStatusDto BuildStatus()
    {
        var entitled = _featureProvider.HasFeature(Feature.BrushingRemote);
        var roomName = _bridge.CurrentRoomName;
        // No room on the bridge means no session, so only entitlement and auto-start are filled
        // in.
        if (roomName is null)
            return new BrushSessionStatusDto
            {
                Active = false,
                Entitled = entitled,
                AutoStart = _config.AutoStartRemoteBrush,
            };

        var password = _config.LastRoomPassword ?? "";
        var base_ = DeriveBrushBaseUrl(_config.ServerUrl);
        // Example: room "A B" gives base + "/#/join?room=A%20B", and with password "x" the second
        // link appends "&pw=x".
        var inviteUrl = base_ + "/#/join?room=" + Uri.EscapeDataString(roomName);
        var inviteUrlWithPassword = password.Length > 0
            ? inviteUrl + "&pw=" + Uri.EscapeDataString(password)
            : inviteUrl;

        return new BrushSessionStatusDto
        {
            Active = true,
            Entitled = entitled,
            RoomName = roomName,
            InviteUrl = inviteUrl,
            InviteUrlWithPassword = inviteUrlWithPassword,
            Password = password,
            AutoStart = _config.AutoStartRemoteBrush,
        };
    }

    internal static string DeriveBrushBaseUrl(string serverUrl)
    {
        // An unparseable or relative server URL yields an empty base, so the invite links reduce
        // to the path and query.
        if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out var uri)) return "";

        var isLoopback = uri.IsLoopback;
        var scheme = isLoopback && uri.Scheme == "ws" ? "http" : "https";
        var port = isLoopback && !uri.IsDefaultPort ? $":{uri.Port}" : "";

        if (!string.Equals(uri.Host, ProductionHost, StringComparison.OrdinalIgnoreCase))
            return $"{scheme}://{uri.Host}{port}/brush"; // same-origin editor at /brush
        // The production host maps to a fixed editor address instead of the same origin.
        return "https://app.brush-editor.example/brush";
    }
}
