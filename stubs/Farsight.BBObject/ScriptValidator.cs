// Stand-in for the maker's Farsight.BBObject scene library (not served): the script engine's compile check. The
// AngelScript engine runs inside the game module, which is not here; this check reads the script's
// tokens and finds the faults that stop any AngelScript file from compiling: unclosed strings and
// comments, and brackets that do not pair.
namespace Farsight.BBObject;

public static class ScriptValidator
{
    public static ScriptValidationResult Validate(string content)
    {
        var open = new Stack<(char Bracket, int Line)>();
        int line = 1;
        for (int i = 0; i < content.Length; i++)
        {
            char c = content[i];
            char next = i + 1 < content.Length ? content[i + 1] : '\0';
            if (c == '\n')
            {
                line++;
            }
            else if (c == '/' && next == '/')
            {
                while (i < content.Length && content[i] != '\n') i++;
                line++;
            }
            else if (c == '/' && next == '*')
            {
                int start = line;
                i += 2;
                while (i < content.Length && !(content[i] == '*' && i + 1 < content.Length && content[i + 1] == '/'))
                {
                    if (content[i] == '\n') line++;
                    i++;
                }
                if (i >= content.Length)
                    return new ScriptValidationResult(false, "Unterminated comment", start);
                i++;
            }
            else if (c == '"' || c == '\'')
            {
                int start = line;
                i++;
                while (i < content.Length && content[i] != c && content[i] != '\n')
                {
                    if (content[i] == '\\') i++;
                    i++;
                }
                if (i >= content.Length || content[i] != c)
                    return new ScriptValidationResult(false, "Unterminated string constant", start);
            }
            else if (c is '(' or '[' or '{')
            {
                open.Push((c, line));
            }
            else if (c is ')' or ']' or '}')
            {
                char expected = c switch { ')' => '(', ']' => '[', _ => '{' };
                if (open.Count == 0 || open.Peek().Bracket != expected)
                    return new ScriptValidationResult(false, $"Unexpected token '{c}'", line);
                open.Pop();
            }
        }

        if (open.Count > 0)
        {
            var (bracket, at) = open.Peek();
            return new ScriptValidationResult(false, $"Unexpected end of file; '{bracket}' is not closed", at);
        }

        return ScriptValidationResult.Ok;
    }
}
