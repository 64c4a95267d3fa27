/*
 * Holds a notification response's id, result flag and argument strings.
 */
namespace MiviDex.Web.Rpc
{
    /// <summary>
    /// Args starts as an empty list unless an initializer replaces it.
    /// </summary>
    internal record ApplicationNotificationResponseDto : MiviDex.Common.IApplicationNotificationResponse { public System.Guid Id { get; init; } public bool Result { get; init; } public System.Collections.Generic.List<string> Args { get; init; } = new(); }
}
