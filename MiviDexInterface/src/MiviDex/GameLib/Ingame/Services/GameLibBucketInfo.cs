/*
 * Holds the bucket name constant used by the game library services.
 */
namespace MiviDex.GameLib.Ingame.Services;

internal static class GameLibBucketInfo
{
    public const string BucketName = "bb-lb-libs";
}
