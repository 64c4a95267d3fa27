/*
 * Holds the mutable mirror sync state that the receive service, the host service and the hotkey
 * handler share. It is read and written through plain properties with no locking.
 */
namespace MiviDex.Web.Services
{
    public class MirrorSyncStatus
    {
        public bool IsHosting { get; set; }
        public string? ActiveRoomNameForHost { get; set; }
        public string? MemberId { get; set; }
        public bool IsReceiving { get; set; }
        public string? CurrentRoomName { get; set; }
        public bool IsHostInGame { get; set; }
        public float? LastGameTime { get; set; }
        /// <summary>Last applied host playback speed — the rate receivers extrapolate at.</summary>
        public float LastPlaybackSpeed { get; set; } = 1f;
        public byte LastGameState { get; set; }
        public ulong LastUpdateUtc { get; set; }

        /// <summary>
        /// Resets only the per-game clock fields: speed goes back to 1 and the rest to null or
        /// zero. Hosting, receiving, room names, latency and camera fields are kept.
        /// </summary>
        public void ClearGameTime()
        {
            LastGameTime = null;
            LastPlaybackSpeed = 1f;
            LastGameState = 0;
            LastUpdateUtc = 0;
        }

        /// <summary>
        /// One-way host→receiver latency (ms), or null while unknown.
        /// </summary>
        public double? LatencyMs { get; set; }

        public int HostCameraBroadcast { get; set; }

        public bool BroadcastCamera { get; set; }
        public bool CameraFollowRequested { get; set; }
        public bool CameraFollowEnabled { get; set; }
        public ulong CameraLastUpdateUtc { get; set; }
    }
}
