namespace MiviDex.Common.Api.Scene;

/// <summary>A script's name and AngelScript source, as created, updated or validated.</summary>
public sealed record ScriptAssetRequest(string Name, string Content);
