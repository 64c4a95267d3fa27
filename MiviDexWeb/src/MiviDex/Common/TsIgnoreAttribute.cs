namespace MiviDex.Common;

/// <summary>
/// Leaves a member out of the TypeScript types generated from the C# models.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
public class TsIgnoreAttribute : Attribute
{
}
