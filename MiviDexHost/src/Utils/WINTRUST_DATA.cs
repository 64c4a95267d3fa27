using System.Runtime.InteropServices;

namespace MiviDex.Host.Utils;

/// <summary>
/// The WINTRUST_DATA argument of WinVerifyTrust, set up to check one file without any UI and
/// without revocation checks. The file info is copied to unmanaged memory that pFile points at.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct WINTRUST_DATA
{
    private const uint WTD_UI_NONE = 2;
    private const uint WTD_REVOKE_NONE = 0;
    private const uint WTD_CHOICE_FILE = 1;
    private const uint WTD_STATEACTION_IGNORE = 0;
    private const uint WTD_SAFER_FLAG = 0x100;
    private const uint WTD_UICONTEXT_EXECUTE = 0;

    public uint cbStruct;
    public IntPtr pPolicyCallbackData;
    public IntPtr pSIPClientData;
    public uint dwUIChoice;
    public uint fdwRevocationChecks;
    public uint dwUnionChoice;
    public IntPtr pFile;
    public uint dwStateAction;
    public IntPtr hWVTStateData;
    public IntPtr pwszURLReference;
    public uint dwProvFlags;
    public uint dwUIContext;
    public IntPtr pSignatureSettings;

    public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
    {
        cbStruct = (uint)Marshal.SizeOf<WINTRUST_DATA>();
        pFile = Marshal.AllocHGlobal(Marshal.SizeOf<WINTRUST_FILE_INFO>());
        Marshal.StructureToPtr(fileInfo, pFile, false);
        pPolicyCallbackData = IntPtr.Zero;
        pSIPClientData = IntPtr.Zero;
        dwUIChoice = WTD_UI_NONE;
        fdwRevocationChecks = WTD_REVOKE_NONE;
        dwUnionChoice = WTD_CHOICE_FILE;
        dwStateAction = WTD_STATEACTION_IGNORE;
        hWVTStateData = IntPtr.Zero;
        pwszURLReference = IntPtr.Zero;
        dwProvFlags = WTD_SAFER_FLAG;
        dwUIContext = WTD_UICONTEXT_EXECUTE;
        pSignatureSettings = IntPtr.Zero;
    }
}
