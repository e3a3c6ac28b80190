// Stand-in for the Windows API Code Pack: CommonOpenFileDialog. A folder picker hands on to the
// WinForms FolderBrowserDialog, a file picker to the WPF OpenFileDialog.
using System.IO;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog
    {
        /// <summary>
        /// True picks a folder instead of a file.
        /// </summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>
        /// Where the dialog starts; a relative folder is taken from the current directory.
        /// </summary>
        public string InitialDirectory { get; set; }

        public bool Multiselect { get; set; }

        /// <summary>
        /// The chosen folder or file, once the dialog returned Ok.
        /// </summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            string initialDirectory = string.IsNullOrWhiteSpace(InitialDirectory) ? null : Path.GetFullPath(InitialDirectory);
            if (IsFolderPicker)
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog { ShowNewFolderButton = true })
                {
                    if (initialDirectory != null)
                    {
                        dialog.SelectedPath = initialDirectory;
                    }
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }
            var fileDialog = new Microsoft.Win32.OpenFileDialog { InitialDirectory = initialDirectory, Multiselect = Multiselect };
            if (fileDialog.ShowDialog() != true)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileName = fileDialog.FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
