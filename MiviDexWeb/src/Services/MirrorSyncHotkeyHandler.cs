/*
 * Turns the mirror sync re-sync hotkey into a host broadcast or a follower resync. It subscribes
 * to HotkeyEventBus.MirrorSyncResyncHotkeyEvent on host start and unsubscribes on stop.
 */
using Microsoft.Extensions.Hosting;
using MiviDex.Common.Hotkey;

namespace MiviDex.Web.Services
{
    public sealed class MirrorSyncHotkeyHandler : IHostedService
    {
        private MirrorSyncStatus mirrorStatus;
        private IMirrorReceiveService mirrorReceive;
        private MirrorSyncHostService mirrorHost;
        private ILogger<MirrorSyncHotkeyHandler> logger;

        public MirrorSyncHotkeyHandler(
            MirrorSyncStatus mirrorStatus,
            IMirrorReceiveService mirrorReceive,
            MirrorSyncHostService mirrorHost,
            ILogger<MirrorSyncHotkeyHandler> logger)
        {
            this.mirrorStatus = mirrorStatus;
            this.mirrorReceive = mirrorReceive;
            this.mirrorHost = mirrorHost;
            this.logger = logger;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            HotkeyEventBus.MirrorSyncResyncHotkeyEvent += OnResyncHotkey;
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            HotkeyEventBus.MirrorSyncResyncHotkeyEvent -= OnResyncHotkey;
            return Task.CompletedTask;
        }

        private void OnResyncHotkey()
        {
            try
            {
                // Hosting is checked first, so a process flagged as both hosting and receiving
                // broadcasts. The boolean result of ForceResync is ignored.
                if (mirrorStatus.IsHosting)
                {
                    mirrorHost.ForceBroadcast();
                }
                else if (mirrorStatus.IsReceiving)
                {
                    mirrorReceive.ForceResync();
                }
                else
                {
                    logger.LogDebug("Re-sync hotkey pressed but mirror sync is not active");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged as warnings and not rethrown to HotkeyEventBus.
                logger.LogWarning(ex, "Failed to handle mirror sync re-sync hotkey");
            }
        }
    }
}
