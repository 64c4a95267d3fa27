namespace MiviDex.Common;

/// <summary>
/// The user's answer to one <see cref="IApplicationNotification"/>: its id and whether it was accepted.
/// </summary>
public interface IApplicationNotificationResponse
{
    Guid Id { get; }

    bool Result { get; }

    List<string> Args { get; }
}
