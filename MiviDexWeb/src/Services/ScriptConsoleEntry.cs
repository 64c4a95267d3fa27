namespace MiviDex.Web.Services;

/// <summary>One line a scene's scripts wrote to the script console.</summary>
public sealed record ScriptConsoleEntry(DateTime Time, string Level, string Message, string? ScriptName);
