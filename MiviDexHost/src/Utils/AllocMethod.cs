namespace MiviDex.Host.Utils;

/// <summary>
/// How an UnmanagedPointer's memory was allocated, and so how it is freed.
/// </summary>
internal enum AllocMethod
{
    HGlobal,
    CoTaskMem
}
