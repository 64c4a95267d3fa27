// Stand-in for the maker's Farsight library (not served): hooks the game connection calls as it takes
// in the game module's messages (size in bytes, decode time in ms, a stream that lost its place), for
// the performance diagnostics. The stand-in connector takes in no message stream, so it calls none.
namespace Farsight.IPC2;

public static class FarsightIngestDiagnostics
{
    public static Action<int>? MessageReceived { get; set; }

    public static Action<double>? MessageDecoded { get; set; }

    public static Action? StreamDesynced { get; set; }
}
