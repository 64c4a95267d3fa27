/*
 * A hosted service that subscribes to LeagueConnector.GameStarted between StartAsync and
 * StopAsync. On each game start it arms the shared gate and then pushes the configured vanish time
 * and time mode. After that it pushes the pen, touch and anchor-click settings and logs what it
 * sent. It releases the gate in a finally block, whether or not applying the settings succeeded.
 * ApplyPenTouchSettingsAsync is public and static, so it can push the same input settings from any
 * config instance, not only on connect.
 */
using MiviDex.Common.Config;
using Farsight;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// Applies persisted vanish time, time mode and pen/touch input settings to the LeagueConnector
/// when a game connects. Arms <see cref="TelestratorDefaultsGate"/> while the defaults are applied
/// and releases it afterwards.
/// </summary>
public class TelestratorDefaultsInitializer : IHostedService
{
    private readonly ILogger<TelestratorDefaultsInitializer> logger;
    private readonly TelestratorConfig config;
    private readonly TelestratorDefaultsGate gate;

    public TelestratorDefaultsInitializer(
        ILogger<TelestratorDefaultsInitializer> logger,
        TelestratorConfig config,
        TelestratorDefaultsGate gate)
    {
        this.logger = logger;
        this.config = config;
        this.gate = gate;
    }

    /// <summary>Pushes pen pressure curve, touch pan, pen eraser, pen cursor hide and anchor click settings.</summary>
    public static async System.Threading.Tasks.Task ApplyPenTouchSettingsAsync(TelestratorConfig config)
    {
        // The curve is split into parallel X and Y lists of equal length and order; for example,
        // points (0,0) and (1,0.5) become X [0,1] and Y [0,0.5].
        var points = config.ResolvedPenPressureCurve;
        await Farsight.LeagueDrawingConnector.SetPenPressureAsync(
            config.PenPressureEnabled,
            config.ResolvedPenPressureMinScale,
            new System.Collections.Generic.List<float>(
                System.Linq.Enumerable.Select(points, point => point.X)),
            new System.Collections.Generic.List<float>(
                System.Linq.Enumerable.Select(points, point => point.Y)));
        // Each setter is awaited before the next one, so a throw from any of them skips the rest.
        await Farsight.LeagueDrawingConnector.SetTouchPanAsync(
            config.TouchPanEnabled,
            config.TouchPanWhileDrawingOff);
        await Farsight.LeagueDrawingConnector.SetPenEraserAsync(config.PenEraserEnabled);
        await Farsight.LeagueDrawingConnector.SetPenCursorHideAsync(config.PenCursorHideEnabled);
        await Farsight.LeagueDrawingConnector.SetAnchorClickSettingsAsync(
            config.AnchorClickSelectEnabled,
            config.AnchorDoubleClickCameraLockEnabled);
    }

    public System.Threading.Tasks.Task StartAsync(System.Threading.CancellationToken cancellationToken)
    {
        // The handler stays attached only until StopAsync removes it.
        Farsight.LeagueConnector.GameStarted += OnGameStarted;
        return System.Threading.Tasks.Task.CompletedTask;
    }

    public System.Threading.Tasks.Task StopAsync(System.Threading.CancellationToken cancellationToken)
    {
        Farsight.LeagueConnector.GameStarted -= OnGameStarted;
        return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// Async void event handler: arms the gate while the defaults are applied and catches to avoid
    /// crashing the process if anything throws.
    /// </summary>
    private async void OnGameStarted(object? sender, System.EventArgs e)
    {
        // Arm runs before the first await, so the gate is already closed by the time the event
        // raiser regains control.
        gate.Arm();
        try
        {
            await ApplyDefaultsAsync();
        }
        catch (System.Exception ex)
        {
            // A failure in any step skips the remaining steps and is only logged, so the event
            // source never sees the exception.
            logger.LogError(ex, "[TelestratorDefaults] Failed to apply default temporal settings on connect");
        }
        finally
        {
            // Releasing in finally keeps waiters from stalling until their timeout when applying
            // the settings throws.
            gate.Release();
        }
    }

    private async System.Threading.Tasks.Task ApplyDefaultsAsync()
    {
        // Both values are read before the yield, so the values sent and the values logged are the
        // same.
        var vanishSeconds = config.ResolvedDefaultVanishTime;
        var timeMode = config.ResolvedDefaultTimeMode;

        // Yield once so the connector/native worker in this same broadcast can attach first.
        await System.Threading.Tasks.Task.Yield();

        // The success flags from these two setters are only logged; a false result does not stop
        // the pen and touch step.
        var vanishOk = await LeagueDrawingConnector.SetDrawingVanishTimeAsync(vanishSeconds);

        var modeOk = await LeagueDrawingConnector.SetDrawingTimeModeAsync(timeMode);

        logger.LogInformation(
            "[TelestratorDefaults] Applied default temporal settings on connect: vanish={VanishTime}s (ok={VanishOk}) mode={TimeMode} (ok={ModeOk})",
            vanishSeconds, vanishOk, timeMode, modeOk);

        await ApplyPenTouchSettingsAsync(config);
        // These values are read from config again, and the curve is logged only by its point
        // count.
        logger.LogInformation(
            "[TelestratorDefaults] Applied pen/touch input settings on connect: penPressure={PenPressure} minScale={MinScale} curvePoints={CurvePoints} touchPan={TouchPan} touchPanWhileDrawingOff={WhileDrawingOff} penEraser={PenEraser} penCursorHide={PenCursorHide} anchorClickSelect={AnchorClickSelect} anchorDoubleClickCameraLock={AnchorDoubleClickCameraLock}",
            config.PenPressureEnabled, config.ResolvedPenPressureMinScale, config.ResolvedPenPressureCurve.Count,
            config.TouchPanEnabled, config.TouchPanWhileDrawingOff,
            config.PenEraserEnabled, config.PenCursorHideEnabled,
            config.AnchorClickSelectEnabled, config.AnchorDoubleClickCameraLockEnabled);
    }
}
