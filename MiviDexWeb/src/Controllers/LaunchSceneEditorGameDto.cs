/*
 * Immutable record holding two optional identifiers, each defaulting to null when omitted.
 */
namespace MiviDex.Web.Controllers;

public sealed record LaunchSceneEditorGameDto(string? InstallId = null, string? ReplayId = null);
