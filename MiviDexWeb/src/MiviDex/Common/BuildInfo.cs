/*
 * Holds a staging flag fixed at compile time as false.
 */
namespace MiviDex.Common;
internal static class BuildInfo
{
    public const bool IsStaging = false;
}
