namespace MiviDex.Common;

/// <summary>
/// A notification shown to the user in every open interface, answered by an
/// <see cref="IApplicationNotificationResponse"/> with the same id.
/// </summary>
public interface IApplicationNotification
{
    Guid Id { get; }

    string Title { get; }

    string Message { get; }

    List<string> Args { get; }

    string Accept { get; }

    string? Decline { get; }

    DateTime Timestamp { get; }
}
