namespace MiviDex.Common.Api;

/// <summary>
/// Marks an action, or every action of a controller, that answers with a FlatBuffers binary body;
/// the Swagger documentation then lists application/x-flatbuffers as its only response type.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class FlatBufferResponseAttribute : Attribute
{
}
