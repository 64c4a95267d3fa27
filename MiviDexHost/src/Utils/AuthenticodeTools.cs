using System;
using System.Runtime.InteropServices;

namespace MiviDex.Host.Utils
{
    internal static partial class AuthenticodeTools
    {
        [LibraryImport("Wintrust.dll", SetLastError = false)]
        private static partial uint WinVerifyTrust(nint hWnd, nint pgActionID, nint pWinTrustData);

        private static uint WinVerifyTrust(string fileName)
        {
            Guid wintrust = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");

            // Stays 0 only if the native call returns 0, which IsTrusted treats as trusted.
            uint result = 0;

            using (var fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty))
            using (UnmanagedPointer guidPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf<Guid>()), AllocMethod.HGlobal))
            using (UnmanagedPointer wvtDataPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf<WINTRUST_DATA>()), AllocMethod.HGlobal))
            {
                WINTRUST_DATA data = new WINTRUST_DATA(fileInfo);
                IntPtr pGuid = guidPtr;
                IntPtr pData = wvtDataPtr;

                // The native call takes pointers, so the action GUID and the trust data are copied
                // into unmanaged buffers first.
                Marshal.StructureToPtr(wintrust, pGuid, true); // true is.. fDeleteOld
                Marshal.StructureToPtr(data, pData, true);

                result = WinVerifyTrust(IntPtr.Zero, pGuid, pData);
            }

            return result;
        }

        public static bool IsTrusted(string fileName)
        {
            // Any nonzero status, whether an unsigned file, an untrusted chain or a failed check,
            // counts as untrusted.
            return WinVerifyTrust(fileName) == 0;
        }
    }
}
