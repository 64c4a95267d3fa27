using System;
using System.Runtime.InteropServices;

namespace MiviDex.Host.Utils
{
    internal struct WINTRUST_FILE_INFO : IDisposable
    {
        public uint cbStruct;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath;

        public IntPtr hFile;
        public IntPtr pgKnownSubject;

        public WINTRUST_FILE_INFO(string fileName, Guid subject)
        {
            // The native side reads cbStruct as the struct size, so it must match the marshalled
            // layout.
            cbStruct = (uint)Marshal.SizeOf<WINTRUST_FILE_INFO>();
            pcwszFilePath = fileName;

            // Memory is allocated only for a non-empty subject; with Guid.Empty the pointer stays
            // zero.
            if (subject != Guid.Empty)
            {
                pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(subject));
                Marshal.StructureToPtr(subject, pgKnownSubject, true);
            }
            else
            {
                pgKnownSubject = IntPtr.Zero;
            }

            // Zero means the file is located by path instead of by an open handle.
            hFile = IntPtr.Zero;
        }

        public readonly void Dispose()
        {
            // Frees only what the constructor allocated, so an empty subject leaves nothing to
            // release.
            if (pgKnownSubject != IntPtr.Zero)
            {
                Marshal.DestroyStructure<Guid>(pgKnownSubject);
                Marshal.FreeHGlobal(pgKnownSubject);
            }
        }
    }
}
