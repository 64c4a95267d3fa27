namespace MiviDex.Common.Abstractions;

/// <summary>
/// The window the login flow shows its pages in; the host hands in its implementation.
/// </summary>
public interface ILoginUIProvider
{
    bool IsLoginWindowOpen { get; }

    Task ShowLoginWindowAsync(CancellationToken ct);

    /// <summary>
    /// Navigates to a page below the login base path, opening the window when it is closed.
    /// </summary>
    Task NavigateToPageAsync(string page, CancellationToken ct);

    Task ShowLoginSuccessAsync(CancellationToken ct);

    void CloseLoginWindow();

    void FocusLoginWindow();
}
