/*
 * Serves the local caster panel over RPC. Config travels as web-style JSON text through
 * CastermodeConfig, overlays come from the serialization manager, and commands run through
 * CasterCommandExecutor tagged with the source "panel". Config writes and executed commands both
 * ask CasterRemoteBridge to republish, and panel state updates stream from that same bridge.
 */
using System.Text.Json;
using MiviDex.Common.Hotkey;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Services;

namespace MiviDex.Web.Rpc;

/// <summary>
///     Caster-mode surface, backed by in-process services.
/// </summary>
public class CasterModeRpcImpl(
    CastermodeConfig castermodeConfig,
    IngameSerializationManager serializationManager,
    CasterCommandExecutor executor,
    CasterRemoteBridge remoteBridge
) : ICasterModeRpc
{
    /// <summary>
    /// Web defaults give camelCase property names and case-insensitive reading, so GetConfig and
    /// SetConfig round-trip the same JSON shape.
    /// </summary>
    private static readonly JsonSerializerOptions WebJson = new(JsonSerializerDefaults.Web);

    /// <inheritdoc />
    public Task<CasterModeConfigJsonDto> GetConfig()
    {
        var config = castermodeConfig.GetConfig();
        return Task.FromResult(new CasterModeConfigJsonDto { Json = JsonSerializer.Serialize(config, WebJson) });
    }

    /// <inheritdoc />
    public Task SetConfig(CasterModeConfigJsonDto update)
    {
        // A JSON literal null deserializes to null and is rejected as a bad request before any
        // config is changed.
        var config = JsonSerializer.Deserialize<MiviDex.Common.Dtos.CasterModeConfigDto>(update.Json, WebJson)
                     ?? throw RpcException.BadRequest("Config payload is empty");
        castermodeConfig.UpdateCasterModeConfig(config);
        // Republishing after the update keeps remote viewers in step with the new config.
        remoteBridge.SchedulePublish();
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task<CasterActiveOverlaysDto> GetActiveOverlays()
    {
        return Task.FromResult(new CasterActiveOverlaysDto { Overlays = serializationManager.Common.GetActiveOverlays().ToArray() });
    }

    /// <inheritdoc />
    public async Task<CasterCommandResultDto> Execute(CasterCommandDto cmd)
    {
        var result = await executor.ExecuteAsync(cmd, "panel");
        // Only a 401 from the executor becomes an RPC error. Other failures return normally with
        // Ok false and still trigger the republish below.
        if (!result.Ok && result.ErrorCode == 401)
        {
            throw RpcException.Unauthorized(result.Error);
        }

        remoteBridge.SchedulePublish();
        return new CasterCommandResultDto
        {
            Ok = result.Ok,
            Error = result.Error,
            EntryJson = CasterCommandExecutor.SerializeEntry(result.Entry),
        };
    }

    /// <inheritdoc />
    public RpcSubscription<CasterPanelStateDto> SubscribeLocalPanelState() =>
        remoteBridge.SubscribeLocalPanelState();
}
