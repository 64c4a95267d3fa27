namespace MiviDex.Web.Websocket.Messages.UI;

/// <summary>
/// The constructor the parameterless one chains to: the answered notification's id, the user's choice and its args.
/// </summary>
public partial class ApplicationNotificationCompletedMessage
{
    public ApplicationNotificationCompletedMessage(Guid id, bool result, List<string> args)
    {
        Id = id;
        Result = result;
        Args = args;
    }
}
