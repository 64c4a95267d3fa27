namespace MiviDex.Common.Telemetry;

/// <summary>
/// One caster command (show, hide, clear, ...) as reported to telemetry: its name, where it came
/// from (panel, remote, hotkey) and an optional detail such as the component shown.
/// </summary>
public record CasterCommandTelemetryEvent(string Name, string Origin, string? Detail);
