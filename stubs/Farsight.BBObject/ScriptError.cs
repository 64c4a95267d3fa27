// Stand-in for the maker's Farsight.BBObject scene library (not served): an error that a script of the library has.
namespace Farsight.BBObject;

public sealed record ScriptError(string ScriptName, string Message, int LineNumber);
