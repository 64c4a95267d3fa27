namespace MiviDex.Common.Hotkey;

/// <summary>
/// The system-wide keyboard hook. A low-level keyboard hook is a Windows device service that this
/// build does not install: while it exists it raises nothing by itself, and the program's key
/// handling runs through GlobalHotKeyRegistration's dispatch entry points.
/// </summary>
public sealed class GlobalHotKey : IDisposable
{
    public event EventHandler<KeyWithModifiers>? KeyPressed;
    public event EventHandler<KeyWithModifiers>? KeyReleased;

    public void Dispose()
    {
        KeyPressed = null;
        KeyReleased = null;
    }
}
