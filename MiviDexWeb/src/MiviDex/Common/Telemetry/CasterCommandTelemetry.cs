namespace MiviDex.Common.Telemetry;

/// <summary>
/// Collects the caster commands of the back end; the shell's telemetry service listens to
/// <see cref="CommandTracked"/> and forwards each command when telemetry is enabled.
/// </summary>
public static class CasterCommandTelemetry
{
    public static event Action<CasterCommandTelemetryEvent>? CommandTracked;

    public static void Track(string name, string origin, string? detail = null)
    {
        CommandTracked?.Invoke(new CasterCommandTelemetryEvent(name, origin, detail));
    }
}
