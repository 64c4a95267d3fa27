using System.Runtime.InteropServices;

namespace MiviDex.Host.Utils;

/// <summary>
/// Owns a block of unmanaged memory and frees it on Dispose (or, failing that, on finalization).
/// </summary>
internal sealed class UnmanagedPointer : IDisposable
{
    private IntPtr _pointer;
    private readonly AllocMethod _method;

    internal UnmanagedPointer(IntPtr pointer, AllocMethod method)
    {
        _pointer = pointer;
        _method = method;
    }

    ~UnmanagedPointer()
    {
        Free();
    }

    public void Dispose()
    {
        Free();
        GC.SuppressFinalize(this);
    }

    private void Free()
    {
        if (_pointer == IntPtr.Zero)
        {
            return;
        }

        if (_method == AllocMethod.HGlobal)
        {
            Marshal.FreeHGlobal(_pointer);
        }
        else
        {
            Marshal.FreeCoTaskMem(_pointer);
        }

        _pointer = IntPtr.Zero;
    }

    public static implicit operator IntPtr(UnmanagedPointer pointer) => pointer._pointer;
}
