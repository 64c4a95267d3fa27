namespace MiviDex.Rpc;

/// <summary>
/// 用以指定字段的下标.
/// </summary>
/// <param name="index">字段的下标.</param>
[AttributeUsage(AttributeTargets.Property, Inherited = false)]
public class RpcFieldAttribute(int index) : Attribute
{
    /// <summary>
    /// 字段的下标.
    /// </summary>
    public int Index { get; } = index;
}
