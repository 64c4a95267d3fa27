using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Toggles the cinematic demo renderer without requiring a graphics context to exist first.
/// </summary>
public interface ICinematicDemoEndpoint
{
    /// <summary> Enable (or disable) the cinematic demo renderer. Happy regardless
    /// of whether a graphics context exists yet. </summary>
    Task<bool> SetEnabledAsync(bool enabled);
}
