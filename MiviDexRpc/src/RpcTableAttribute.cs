namespace MiviDex.Rpc;

/// <summary>
/// 用以标记表类型.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
public class RpcTableAttribute : Attribute { }
