// Stand-in for the maker's NordeTecIPC library (not served): a video stream shown on an entity.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class ComponentStreamSource
{
    public string StreamName { get; set; } = "";
    public string Format { get; set; } = "";
    public bool AutoStart { get; set; }
    public string BindingKey { get; set; } = "";
    public string Value { get; set; } = "";
    public bool ResetOnJoin { get; set; }
}
