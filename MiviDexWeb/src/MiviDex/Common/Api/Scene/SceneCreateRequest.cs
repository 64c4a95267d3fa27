namespace MiviDex.Common.Api.Scene;

/// <summary>
/// Body of a request that creates a scene; the name is its only field.
/// </summary>
public sealed record SceneCreateRequest(string Name);
