/*
 * Holds the asset bucket name as a compile-time string constant.
 */
namespace MiviDex.GameLib.Ingame.Services;

internal static class GameLibBucketInfo
{
    public const string BucketName = "example-asset-bucket";
}
