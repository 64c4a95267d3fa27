/*
 * Contract for receiving mirrored data for a named room, stopping it, and forcing a resync that
 * reports a bool.
 */
namespace MiviDex.Web.Services;

public interface IMirrorReceiveService
{
    Task<bool> StartReceiving(string roomName);
    Task StopReceiving();
    bool ForceResync();
}
