namespace MiviDex.Web.Services;

/// <summary>
/// Wire-format descriptor for an update feed. Carries the S3 <paramref name="Bucket"/> name
/// that the client update binaries are fetched from.
/// </summary>
public sealed record UpdateFeedDescriptor(string Bucket);
