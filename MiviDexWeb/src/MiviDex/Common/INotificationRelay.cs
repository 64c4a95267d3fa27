namespace MiviDex.Common;

/// <summary>
/// Pushes a notification to the user's interfaces and waits for the answer; null when nobody answered in time.
/// </summary>
public interface INotificationRelay
{
    Task<IApplicationNotificationResponse?> SendNotification(string title, string message);

    Task<IApplicationNotificationResponse?> SendNotification(string title, string message, List<string>? args = null);

    Task<IApplicationNotificationResponse?> SendNotification(
        string title,
        string message,
        string accept = "button.continue",
        string? decline = null,
        List<string>? args = null);

    /// <summary>
    /// Every notification sent since the start.
    /// </summary>
    List<IApplicationNotification> GetAllNotifications();
}
