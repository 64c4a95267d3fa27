using MiviDex.Web.Services;

namespace MiviDex.Server;

/// <summary>
/// Stand-in for the WPF shell's folder and file dialogs (002 WpfFolderPickerService) in the headless
/// program: there is no screen to show one, so every pick ends as a cancelled dialog does, with no path.
/// </summary>
public sealed class HeadlessFolderPicker : IFolderPickerService
{
    public Task<string?> PickFolderAsync() => Task.FromResult<string?>(null);

    public Task<string?> PickFileAsync(string title, string filter) => Task.FromResult<string?>(null);
}
