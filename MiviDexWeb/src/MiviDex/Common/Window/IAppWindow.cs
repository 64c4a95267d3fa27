namespace MiviDex.Common.Window;

/// <summary>
/// A window whose state the window service can change; each call answers whether it took effect
/// (Maximize: whether the window is maximized afterwards).
/// </summary>
public interface IAppWindow
{
    bool Close();
    bool Minimize();
    bool Maximize();
}
