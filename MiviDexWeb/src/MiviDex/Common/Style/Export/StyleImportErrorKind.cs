namespace MiviDex.Common.Style.Export;

/// <summary>
/// Why an import was refused. Conflict only arises when OverwriteExisting is off.
/// </summary>
public enum StyleImportErrorKind
{
    None,
    InvalidPackage,
    Conflict,
    Failed
}
