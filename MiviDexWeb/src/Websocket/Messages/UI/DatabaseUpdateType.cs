/*
 * Kinds of database update: add, remove and update, plus Start and End.
 */
namespace MiviDex.Web.Websocket.Messages.UI;

public enum DatabaseUpdateType
{
    Add,
    Remove,
    Update,
    Start,
    End
}
