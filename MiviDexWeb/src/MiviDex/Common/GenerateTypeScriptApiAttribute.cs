namespace MiviDex.Common;

/// <summary>
/// Marks a controller whose endpoints get a generated TypeScript client class of the given name;
/// the description becomes the class comment.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class GenerateTypeScriptApiAttribute : Attribute
{
    public GenerateTypeScriptApiAttribute(string name, string? description = null)
    {
        Name = name;
        Description = description;
    }

    public string Name { get; }

    public string? Description { get; }
}
