using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// Base for hosted services that auto-start a session once a room is available and the machine
/// is entitled. Subscribes to the room coordinator's join events and drives the relevant
/// (idempotent) StartSession — on self-join and on every rejoin. Concrete services supply the
/// mode-specific parts.
/// </summary>
public abstract class RemoteSessionAutoStartService : IHostedService
{
    private readonly ILogger _logger;
    private readonly RoomSessionCoordinator _roomCoordinator;
    private readonly SemaphoreSlim _gate = new(1, 1);

    /// <summary>Label used for logging.</summary>
    protected abstract string LogTag { get; }

    /// <summary>True unless session autostart has been disabled.</summary>
    protected abstract bool AutoStartEnabled { get; }

    /// <summary>True when this mode's session is already running.</summary>
    protected abstract bool SessionActive { get; }

    /// <summary>True once this machine is entitled to start the session.</summary>
    protected abstract bool Entitled { get; }

    /// <summary>The mode's idempotent start entry point.</summary>
    protected abstract Task<StartOutcome> StartSessionAsync();

    protected RemoteSessionAutoStartService(ILogger logger, RoomSessionCoordinator roomCoordinator)
    {
        _logger = logger;
        _roomCoordinator = roomCoordinator;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Join and rejoin share one handler, so a reconnect retries the start as well.
        _roomCoordinator.RoomJoined += OnRoomAvailableAsync;
        _roomCoordinator.RoomRejoined += OnRoomAvailableAsync;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _roomCoordinator.RoomJoined -= OnRoomAvailableAsync;
        _roomCoordinator.RoomRejoined -= OnRoomAvailableAsync;
        return Task.CompletedTask;
    }

    private async Task OnRoomAvailableAsync(string roomName)
    {
        // Cheap checks before the gate; they can go stale, which is why SessionActive is checked
        // again inside it.
        if (!AutoStartEnabled || SessionActive)
        {
            return;
        }

        // Not entitled only skips this event; the next join or rejoin tries again.
        if (!Entitled)
        {
            _logger.LogDebug("{Tag} Skipping auto-start for room {RoomName}: entitlement not active yet", LogTag, roomName);
            return;
        }

        // Serialises concurrent join events so only one StartSessionAsync runs at a time.
        await _gate.WaitAsync();
        try
        {
            // Another event may have started the session while this one waited on the gate.
            if (SessionActive)
            {
                return;
            }

            var outcome = await StartSessionAsync();
            if (outcome.Active)
            {
                _logger.LogInformation("{Tag} Session auto-started in room {RoomName}", LogTag, outcome.RoomName);
            }
            else
            {
                _logger.LogWarning("{Tag} Auto-start failed for room {RoomName}: {Error}", LogTag, roomName, outcome.Error);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "{Tag} Auto-start threw for room {RoomName}", LogTag, roomName);
        }
        finally
        {
            _gate.Release();
        }
    }

    protected readonly record struct StartOutcome(bool Active, string? RoomName, string? Error);
}
