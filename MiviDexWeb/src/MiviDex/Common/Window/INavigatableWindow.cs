namespace MiviDex.Common.Window;

/// <summary>
/// A window that shows a web page and can be pointed at another one.
/// </summary>
public interface INavigatableWindow
{
    void Navigate(string url);
}
