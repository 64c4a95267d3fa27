/*
 * A const flag set to false; its value is compiled into each place that uses it.
 */
namespace MiviDex.Common;

internal static class BuildInfo
{
    public const bool IsStaging = false;
}
