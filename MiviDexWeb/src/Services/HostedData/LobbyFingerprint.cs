using System;
using System.Collections.Generic;
using System.Linq;
using MiviDex.Common.Database;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Services.HostedData
{
    /// <summary>
    /// Compares what has been observed of the roster lobby with what the roster claims about it.
    /// When there is something to compare and no observed player matches the roster by PUUID or Riot ID, the observation is held rather than mirrored.
    /// </summary>
    public static class LobbyFingerprint
    {
        /// <summary>
        /// Holding is decided only from the two roster sets; an empty observation or an empty
        /// roster always lets the lobby through.
        /// </summary>
        public static bool ShouldHold(
            IReadOnlyCollection<ObservedLobbyPlayer> observed,
            IReadOnlySet<Guid> rosterPuuids,
            IReadOnlySet<string> rosterRiotIds)
        {
            if (rosterPuuids.Count == 0 && rosterRiotIds.Count == 0)
            {
                return false;
            }

            if (observed.Count == 0)
            {
                return false;
            }

            // An empty PUUID is never treated as a match, so players without one can still agree
            // only through their Riot ID token.
            var agrees = observed.Any(o =>
                (o.Puuid != Guid.Empty && rosterPuuids.Contains(o.Puuid)) ||
                rosterRiotIds.Contains(HostedWorkspaceMirror.RiotIdToken(o.Name, o.Tag)));

            return !agrees;
        }
    }
}
