/*
 * Holds one const storage bucket name, compiled into each use within this assembly.
 */
using MiviDex.Common;

namespace MiviDex.GameLib.Ingame.Services;

internal static class GameLibBucketInfo
{
    public const string BucketName = "bb-lb-libs";
}
