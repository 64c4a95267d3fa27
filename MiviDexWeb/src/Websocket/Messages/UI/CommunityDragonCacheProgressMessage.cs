/*
 * Reports Community Dragon cache download and verification progress under type
 * "cDragonCacheProgress", with explicit camelCase JSON names.
 */
using MiviDex.Common.Http.WS;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class CommunityDragonCacheProgressMessage : IWebsocketMessage
    {
        /// <summary>
        /// The parameters come in the order progress, total and verify total; statusMessage
        /// defaults to an empty string.
        /// </summary>
        public CommunityDragonCacheProgressMessage(int fileProgress, int filesTotal, int fileVerifyTotal, string statusMessage = "")
        {
            this.StatusMessage = statusMessage;
            this.FileProgress = fileProgress;
            this.FilesTotal = filesTotal;
            this.FilesToVerify = fileVerifyTotal;
        }

        public string Type => "cDragonCacheProgress";

        [JsonPropertyName("statusMessage")]
        public string StatusMessage { get; init; }

        [JsonPropertyName("fileProgress")]
        public int FileProgress { get; init; }

        /// <summary>
        /// FilesTotal is serialized as "filesToDownload", so the JSON key differs from the property
        /// name.
        /// </summary>
        [JsonPropertyName("filesToDownload")]
        public int FilesTotal { get; init; }

        [JsonPropertyName("filesToVerify")]
        public int FilesToVerify { get; init; }
    }
}
