/*
 * Request, state and error records for switching the broadcast runtime mode; the error record
 * carries a state snapshot.
 */
using MiviDex.Common.Runtime;

namespace MiviDex.Web.Controllers;

/// <summary>
/// ConfirmActiveCapture is false unless the caller sets it.
/// </summary>
public sealed record SetBroadcastRuntimeModeDto(string Mode, bool ConfirmActiveCapture = false);

public sealed record BroadcastRuntimeStateDto(
    string Mode,
    bool AllowsAutomaticCapture,
    bool AllowsExternalEffects,
    bool AllowsBroadcastSurfaces)
{
    /// <summary>
    /// Copies the mode as its enum name string and the three permission flags from the context.
    /// </summary>
    public static BroadcastRuntimeStateDto From(BroadcastRuntimeContext context) =>
        new(
            context.Mode.ToString(),
            context.AllowsAutomaticCapture,
            context.AllowsExternalEffects,
            context.AllowsBroadcastSurfaces);
}

public sealed record BroadcastRuntimeTransitionErrorDto(string Error, BroadcastRuntimeStateDto State);
