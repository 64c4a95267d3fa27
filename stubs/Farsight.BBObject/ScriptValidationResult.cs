// Stand-in for the maker's Farsight.BBObject scene library (not served): the outcome of compiling one script; a line
// number of 0 means no line.
namespace Farsight.BBObject;

public sealed record ScriptValidationResult(bool Valid, string Message, int LineNumber)
{
    public static ScriptValidationResult Ok { get; } = new(true, "", 0);
}
