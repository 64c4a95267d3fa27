namespace MiviDex.GameLib.Ingame.Services;

/// <summary>
/// Fetches game-library files from the game-library storage bucket.
/// </summary>
public interface IGameLibFetcher
{
    /// <summary>
    /// Downloads the object under the key to the destination file. False when the sign-in session
    /// cannot sign the request or the object cannot be read.
    /// </summary>
    Task<bool> FetchAsync(string key, string destinationPath, CancellationToken cancellationToken = default);
}
