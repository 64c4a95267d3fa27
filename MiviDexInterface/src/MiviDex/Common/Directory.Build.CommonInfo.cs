namespace MiviDex.Common;

/// <summary>
/// Build metadata.
/// </summary>
internal static class BuildInfo
{
    /// <summary>
    /// Compile-time constant, so branches on it are fixed when the build is made.
    /// </summary>
    public const bool IsStaging = false;
}
