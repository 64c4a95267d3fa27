using System.Runtime.InteropServices;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// The system-wide keyboard hook. On Windows it installs a low-level keyboard hook (WH_KEYBOARD_LL)
/// on a thread of its own, whose message loop the hook's callbacks run on, and raises KeyPressed and
/// KeyReleased with the key named as a binding's HotkeyCode names it (the code the UI records, as
/// "KeyF", "Digit1", "F13", "Numpad1", "Space") and the modifiers held. Dispose removes the hook.
/// Off Windows it installs nothing and raises nothing.
/// </summary>
public sealed class GlobalHotKey : IDisposable
{
    private const int WhKeyboardLl = 13;
    private const uint WmQuit = 0x0012, WmUser = 0x0400, PmNoRemove = 0;
    private const int WmKeyUp = 0x0101, WmSysKeyUp = 0x0105;
    private const int VkShift = 0x10, VkControl = 0x11, VkMenu = 0x12, VkLWin = 0x5B, VkRWin = 0x5C;

    private readonly HookProc? _proc;
    private readonly Thread? _thread;
    private uint _threadId;

    public event EventHandler<KeyWithModifiers>? KeyPressed;
    public event EventHandler<KeyWithModifiers>? KeyReleased;

    public GlobalHotKey()
    {
        if (!OperatingSystem.IsWindows()) return;
        // Held in a field so the delegate lives as long as the hook that calls it.
        _proc = HookCallback;
        using var ready = new ManualResetEventSlim();
        _thread = new Thread(() => RunHook(ready)) { IsBackground = true, Name = "GlobalHotKey" };
        _thread.Start();
        ready.Wait();
    }

    /// <summary>
    /// Installs the hook and pumps messages until Dispose posts WM_QUIT. The message queue is created
    /// (PeekMessage) before the constructor returns, so that post always finds it. A hook Windows
    /// refuses leaves the thread ended and nothing raised.
    /// </summary>
    private void RunHook(ManualResetEventSlim ready)
    {
        PeekMessage(out _, IntPtr.Zero, WmUser, WmUser, PmNoRemove);
        _threadId = GetCurrentThreadId();
        var hook = SetWindowsHookEx(WhKeyboardLl, _proc!, GetModuleHandle(null), 0);
        ready.Set();
        if (hook == IntPtr.Zero) return;
        try
        {
            while (GetMessage(out _, IntPtr.Zero, 0, 0) > 0)
            {
            }
        }
        finally
        {
            UnhookWindowsHookEx(hook);
        }
    }

    private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
    {
        if (nCode >= 0)
        {
            // KBDLLHOOKSTRUCT begins with the virtual-key code.
            var message = (int)wParam;
            OnKey(Marshal.ReadInt32(lParam), message is WmKeyUp or WmSysKeyUp,
                IsHeld(VkControl), IsHeld(VkShift), IsHeld(VkMenu), IsHeld(VkLWin) || IsHeld(VkRWin));
        }
        return CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
    }

    /// <summary>
    /// One key event of the hook: a press raises KeyPressed, a release KeyReleased. The key state a
    /// low-level hook reads does not hold the key being pressed yet, so a modifier key going down
    /// counts itself as held, as the UI records it. Keys without a name are passed over.
    /// </summary>
    internal void OnKey(int vkCode, bool up, bool ctrl, bool shift, bool alt, bool win)
    {
        var code = KeyCodeOf(vkCode);
        if (code == null) return;
        var key = new KeyWithModifiers(code,
            ctrl || !up && code.StartsWith("Control", StringComparison.Ordinal),
            shift || !up && code.StartsWith("Shift", StringComparison.Ordinal),
            alt || !up && code.StartsWith("Alt", StringComparison.Ordinal),
            win || !up && code.StartsWith("Meta", StringComparison.Ordinal));
        (up ? KeyReleased : KeyPressed)?.Invoke(this, key);
    }

    /// <summary>
    /// The code the UI records for the key of a virtual-key code, or null for a key it has no name for.
    /// </summary>
    private static string? KeyCodeOf(int vk) => vk switch
    {
        >= 0x41 and <= 0x5A => "Key" + (char)vk,
        >= 0x30 and <= 0x39 => "Digit" + (char)vk,
        >= 0x60 and <= 0x69 => "Numpad" + (vk - 0x60),
        >= 0x70 and <= 0x87 => "F" + (vk - 0x6F),
        0x08 => "Backspace", 0x09 => "Tab", 0x0D => "Enter", 0x13 => "Pause", 0x14 => "CapsLock",
        0x1B => "Escape", 0x20 => "Space", 0x21 => "PageUp", 0x22 => "PageDown", 0x23 => "End",
        0x24 => "Home", 0x25 => "ArrowLeft", 0x26 => "ArrowUp", 0x27 => "ArrowRight", 0x28 => "ArrowDown",
        0x2C => "PrintScreen", 0x2D => "Insert", 0x2E => "Delete", 0x5D => "ContextMenu",
        0x6A => "NumpadMultiply", 0x6B => "NumpadAdd", 0x6D => "NumpadSubtract", 0x6E => "NumpadDecimal",
        0x6F => "NumpadDivide", 0x90 => "NumLock", 0x91 => "ScrollLock",
        0xA0 => "ShiftLeft", 0xA1 => "ShiftRight", 0xA2 => "ControlLeft", 0xA3 => "ControlRight",
        0xA4 => "AltLeft", 0xA5 => "AltRight", VkLWin => "MetaLeft", VkRWin => "MetaRight",
        0xBA => "Semicolon", 0xBB => "Equal", 0xBC => "Comma", 0xBD => "Minus", 0xBE => "Period",
        0xBF => "Slash", 0xC0 => "Backquote", 0xDB => "BracketLeft", 0xDC => "Backslash",
        0xDD => "BracketRight", 0xDE => "Quote", 0xE2 => "IntlBackslash",
        _ => null,
    };

    private static bool IsHeld(int vk) => (GetAsyncKeyState(vk) & 0x8000) != 0;

    public void Dispose()
    {
        KeyPressed = null;
        KeyReleased = null;
        if (_thread == null) return;
        PostThreadMessage(_threadId, WmQuit, IntPtr.Zero, IntPtr.Zero);
        // A key handler that removes the hook runs on the hook's thread, which ends after it returns.
        if (Thread.CurrentThread != _thread) _thread.Join();
    }

    private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

    [StructLayout(LayoutKind.Sequential)]
    private struct Msg
    {
        public IntPtr Hwnd;
        public uint Message;
        public IntPtr WParam;
        public IntPtr LParam;
        public uint Time;
        public int X;
        public int Y;
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

    [DllImport("user32.dll")]
    private static extern bool UnhookWindowsHookEx(IntPtr hhk);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern int GetMessage(out Msg lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

    [DllImport("user32.dll")]
    private static extern bool PeekMessage(out Msg lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

    [DllImport("user32.dll")]
    private static extern bool PostThreadMessage(uint idThread, uint msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int vKey);

    [DllImport("kernel32.dll")]
    private static extern uint GetCurrentThreadId();

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr GetModuleHandle(string? lpModuleName);
}
