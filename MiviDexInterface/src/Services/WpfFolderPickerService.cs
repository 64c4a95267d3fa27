/*
 * Shows the standard folder and file open dialogs on the UI thread and returns the chosen path, or
 * null when the dialog is cancelled. Each dialog runs inside App.RunOnMainThreadAsync, writes its
 * result into a captured local, and that local is returned after the await.
 */
using System.Threading.Tasks;
using Microsoft.Win32;
using MiviDex.Web.Services;

namespace MiviDex.Interface.Services
{
    internal class WpfFolderPickerService : IFolderPickerService
    {
        public async Task<string?> PickFolderAsync()
        {
            string? selectedPath = null;
            await App.RunOnMainThreadAsync(() =>
            {
                var dialog = new OpenFolderDialog();
                // ShowDialog returns bool?; only true means the user confirmed a choice.
                if (dialog.ShowDialog() == true)
                {
                    selectedPath = dialog.FolderName;
                }
            });
            return selectedPath;
        }

        public async Task<string?> PickFileAsync(string title, string filter)
        {
            string? selectedPath = null;
            await App.RunOnMainThreadAsync(() =>
            {
                // Filter takes the dialog's "Label|*.ext" pattern string. CheckFileExists refuses
                // names that do not exist, and only one file can be picked.
                var dialog = new OpenFileDialog
                {
                    Title = title,
                    Filter = filter,
                    CheckFileExists = true,
                    Multiselect = false
                };
                if (dialog.ShowDialog() == true)
                {
                    selectedPath = dialog.FileName;
                }
            });
            return selectedPath;
        }
    }
}
