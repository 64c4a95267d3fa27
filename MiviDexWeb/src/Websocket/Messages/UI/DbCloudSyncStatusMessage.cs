/*
 * Reports cloud database sync state as a "cloud-database-status" message, with read-only flags for
 * pending local changes and a running backup.
 */
using MiviDex.Common.Http.WS;
using System;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class DbCloudSyncStatusMessage : IWebsocketMessage
    {
        public DbCloudSyncStatusMessage(bool hasLocalChanges, DateTime? lastBackupAt, bool isBackingUp)
        {
            this.HasLocalChanges = hasLocalChanges;
            this.LastBackupAt = lastBackupAt;
            this.IsBackingUp = isBackingUp;
        }

        public string Type => "cloud-database-status";

        public bool HasLocalChanges { get; }

        /// <summary>
        /// Nullable, so the message can be sent with no backup time.
        /// </summary>
        public DateTime? LastBackupAt { get; }

        public bool IsBackingUp { get; }
    }
}
