/*
 * Contract for picking a folder, or a file by title and filter; both return a nullable path.
 */
namespace MiviDex.Web.Services;

public interface IFolderPickerService
{
    Task<string?> PickFolderAsync();
    Task<string?> PickFileAsync(string title, string filter);
}
