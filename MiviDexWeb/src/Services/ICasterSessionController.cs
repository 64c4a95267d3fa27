/*
 * Exposes the current room name, which may be null, a way to stop the session, and the feature it
 * requires.
 */
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Services;

public interface ICasterSessionController
{
    string? CurrentRoomName { get; }
    Task StopSessionAsync();
    Feature RequiredFeature { get; }
}
