/*
 * Defines both directions of an application notification. ApplicationNotificationMessage goes out
 * with a title, text, arguments and button labels. ApplicationNotificationCompletedMessage carries
 * a reply with an Id, a boolean Result and its own arguments.
 */
using MiviDex.Common;
using MiviDex.Common.Http.WS;
using MiviDex.Common.JsonConverters;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Websocket.Messages.UI
{
    /// <summary>
    /// WebSocket message for general application notifications with arguments.
    /// </summary>
    public class ApplicationNotificationMessage : IWebsocketMessage, IApplicationNotification
    {
        /// <summary>
        /// A null args becomes an empty list, so Args is never null. Decline stays null when
        /// omitted, and Timestamp is the UTC time of construction.
        /// </summary>
        public ApplicationNotificationMessage(Guid guid, string title, string message, string accept = "button.continue", string? decline = null, List<string>? args = null)
        {
            Id = guid;
            Title = title;
            Message = message;
            Args = args ?? [];
            Accept = accept;
            Decline = decline;
            Timestamp = DateTime.UtcNow;
        }

        public string Type => "app-notification";

        public Guid Id { get; }

        public string Title { get; }

        public string Message { get; }

        public List<string> Args { get; }

        public string Accept { get; }

        public string? Decline { get; }

        public DateTime Timestamp { get; }

    }

    public partial class ApplicationNotificationCompletedMessage : IWebsocketMessage, IApplicationNotificationResponse
    {
        public string Type => "app-notification-completed";

        /// <summary>
        /// Id is read and written through GuidJsonConverter rather than the default Guid handling.
        /// </summary>
        [JsonConverter(typeof(GuidJsonConverter))]
        public Guid Id { get; init; }

        public bool Result { get; init; }

        public List<string> Args { get; init; }

        public ApplicationNotificationCompletedMessage() : this(Guid.Empty, false, []) { }

    }
}
