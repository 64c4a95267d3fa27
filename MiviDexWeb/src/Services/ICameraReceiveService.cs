/*
 * Contract for receiving camera data for a named room: start with a success flag, stop, toggle
 * following, and apply a host's camera broadcast state.
 */
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Services;

public interface ICameraReceiveService
{
    Task<bool> StartReceiving(string roomName);
    Task StopReceiving();
    Task SetFollowEnabled(bool enabled);
    Task SetHostCameraBroadcast(RoomCameraBroadcast state);
}
