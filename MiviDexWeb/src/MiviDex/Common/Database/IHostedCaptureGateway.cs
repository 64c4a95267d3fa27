namespace MiviDex.Common.Database;

/// <summary>
/// The capture of live games into a hosted workspace. While it is active the hosted side owns
/// the game records, so local code leaves the current game to it.
/// </summary>
public interface IHostedCaptureGateway
{
    bool IsHostedCaptureActive { get; }
}
