namespace MiviDex.Common.Runtime;

/// <summary>
/// The outcome of a mode switch; <see cref="Error"/> says why a refused switch was refused.
/// </summary>
public sealed record BroadcastRuntimeTransitionResult(bool Success, string? Error)
{
    public static BroadcastRuntimeTransitionResult Ok { get; } = new(true, null);

    public static BroadcastRuntimeTransitionResult Refused(string error) => new(false, error);
}
