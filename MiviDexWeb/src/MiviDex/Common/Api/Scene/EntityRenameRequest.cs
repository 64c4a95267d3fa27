namespace MiviDex.Common.Api.Scene;

/// <summary>
/// This is the body of the rename endpoint. Name is passed to RenameEntity as given.
/// </summary>
public sealed record EntityRenameRequest(string Name);
