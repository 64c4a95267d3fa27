using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Request body for a new asset upload. The <c>WorkspaceId</c> +
/// <c>IdempotencyKey</c> pair identifies the upload across retries.
/// </summary>
public partial class HostedAssetUploadRequestDto
{
    /// <summary>
    /// Reusing the same IdempotencyKey for a retry is what lets the server treat it as the same
    /// upload.
    /// </summary>
    public string WorkspaceId    { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public string ContentHash    { get; set; } = "";
    public string MimeType       { get; set; } = "";
    public long   SizeBytes      { get; set; }
}

/// <summary>
/// Response to an upload request: the URL the client should send the bytes
/// to, or <see cref="AlreadyExists"/> when the asset is already known.
/// </summary>
public partial class HostedAssetUploadDto
{
    /// <summary>
    /// When AlreadyExists is true the asset is already known, so no bytes need sending to
    /// UploadUrl.
    /// </summary>
    public bool   Success        { get; set; }
    public long   AssetId        { get; set; }
    public string UploadUrl      { get; set; } = "";
    public bool   AlreadyExists  { get; set; }
    public string ConflictCode   { get; set; } = "";
    public string Message        { get; set; } = "";
}

/// <summary>
/// Carries the same WorkspaceId and IdempotencyKey pair as the upload request, so the confirmation
/// is tied to that upload.
/// </summary>
public partial class HostedAssetConfirmDto
{
    public string WorkspaceId    { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long   AssetId        { get; set; }
}

public partial class HostedAssetDownloadArgsDto
{
    public string WorkspaceId { get; set; } = "";
    public long   AssetId     { get; set; }
}

/// <summary>
/// Time-boxed download URL for an asset.
/// </summary>
public partial class HostedAssetDownloadDto
{
    /// <summary>
    /// DownloadUrl is only good for TtlSeconds, so a fresh one is requested after it lapses.
    /// </summary>
    public long   AssetId     { get; set; }
    public string DownloadUrl { get; set; } = "";
    public string MimeType    { get; set; } = "";
    public string ContentHash { get; set; } = "";
    public long   SizeBytes   { get; set; }
    public int    TtlSeconds  { get; set; }
}

/// <summary>
/// IsDeleted rows are still listed, so a client can drop its local copy when it sees one.
/// </summary>
public partial class HostedAssetDto
{
    public string WorkspaceId { get; set; } = "";
    public long   AssetId     { get; set; }
    public string ContentHash { get; set; } = "";
    public string MimeType    { get; set; } = "";
    public long   SizeBytes   { get; set; }
    public long   Revision    { get; set; }
    public bool   IsDeleted   { get; set; }
}

public partial class HostedAssetListDto
{
    public System.Collections.Generic.IList<HostedAssetDto> Assets { get; set; }
        = new System.Collections.Generic.List<HostedAssetDto>();
}

/// <summary>
/// Subscribe to workspace changes since a given sequence number.
/// </summary>
public partial class HostedSubscribeArgsDto
{
    public string WorkspaceId { get; set; } = "";
    /// <summary>
    /// Only changes with a Seq after this value are requested, so a client resumes from the last
    /// Seq it applied.
    /// </summary>
    public long   SinceSeq    { get; set; }
}

/// <summary>
/// One entry in a workspace's ordered change feed; Seq orders entries within a workspace and
/// PayloadJson holds the entity data as JSON text.
/// </summary>
public partial class HostedChangeDto
{
    public string WorkspaceId   { get; set; } = "";
    public long   Seq           { get; set; }
    public string EntityType    { get; set; } = "";
    public long   EntityId      { get; set; }
    public string Operation     { get; set; } = "";
    public long   Revision      { get; set; }
    public string ActorUserId   { get; set; } = "";
    public string PayloadJson   { get; set; } = "";
}
