namespace MiviDex.Host.Abstractions;

/// <summary>
/// The window shown while the app starts.
/// </summary>
public interface IStartupSplash
{
    void Show();
}
