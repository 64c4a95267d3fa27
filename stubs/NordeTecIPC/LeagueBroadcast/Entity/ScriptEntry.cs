// Stand-in for the maker's NordeTecIPC library (not served): one script on an entity: a library script by
// id, or inline content, with its variable values by name.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class ScriptEntry
{
    public string? ScriptId { get; set; }
    public string Name { get; set; } = "";
    public string? Content { get; set; }
    public bool Enabled { get; set; } = true;
    public Dictionary<string, string> Properties { get; set; } = new();
}
