namespace MiviDex.Common.Database;

/// <summary>
/// A manual edit routed to the hosted workspace was refused or could not be sent. <see cref="Code"/>
/// is the reason (offline, stale_revision, entity_deleted, validation_failed,
/// missing_workspace_access, unsupported_in_hosted, error); stale_revision also carries the
/// server's latest revision.
/// </summary>
public sealed class HostedManualWriteException : Exception
{
    public HostedManualWriteException(string code, string message, long latestRevision = 0)
        : base(message)
    {
        Code = code;
        LatestRevision = latestRevision;
    }

    public string Code { get; }

    public long LatestRevision { get; }

    /// <summary>
    /// The text shown to the user: the exception's own message, or a default for its code when it
    /// has none.
    /// </summary>
    public static string TranslateMessage(HostedManualWriteException exception)
    {
        if (!string.IsNullOrWhiteSpace(exception.Message))
        {
            return exception.Message;
        }

        return exception.Code switch
        {
            "offline" => "You are offline. Manual edits require a live connection to the hosted server.",
            "stale_revision" => "This item was changed elsewhere. Refresh and try again.",
            "entity_deleted" => "This item no longer exists.",
            "validation_failed" => "The change was rejected as invalid.",
            "missing_workspace_access" => "You do not have write access to this workspace.",
            "unsupported_in_hosted" => "This edit is not supported in a hosted workspace.",
            _ => "The hosted server could not save the edit.",
        };
    }
}
