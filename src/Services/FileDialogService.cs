/*
 * Shows open and save file dialogs from Microsoft.Win32 and returns the dialog result, with the
 * chosen path passed back through out parameters. The filter and default extension are set once in
 * the constructor and reused by both dialogs. FileObject only carries a value the caller supplies
 * alongside those settings, and neither dialog method reads it.
 */
using Microsoft.Win32;
using System.IO;

namespace PAS_901.Services
{
    public class FileDialogService<TObject>
    {
        private string _filter;
        private string _defaultExt;
        private string _filePath;
        private string _fileName;

        public TObject FileObject { get; private set; }

        /// <summary>
        /// The extension is lowercased once here. A null extension leaves the default extension
        /// null, and a null fileObject leaves FileObject at its default.
        /// </summary>
        public FileDialogService(string fileFilter, string fileExtension = null, TObject fileObject = default)
        {
            this._filter = fileFilter;
            if (fileExtension != null)
                this._defaultExt = fileExtension.ToLower();
            if (fileObject != null)
                this.FileObject = fileObject;
        }

        public bool? SaveFile(string title, out string filePath, out string fileName)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = title;
            saveFileDialog.Filter = _filter;
            saveFileDialog.DefaultExt = _defaultExt;
            saveFileDialog.RestoreDirectory = true;
            var returnValue = saveFileDialog.ShowDialog();
            // FileName is copied even when the dialog is cancelled, so callers must check the
            // returned value before using the path; it is true only when the user confirms. For
            // example, choosing run.cfg gives fileName run.
            filePath = saveFileDialog.FileName;
            fileName = Path.GetFileNameWithoutExtension(filePath);
            saveFileDialog = null;

            return returnValue;
        }

        public bool? OpenFile(string title, out string filePath)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = title;
            openFileDialog.Filter = this._filter;
            openFileDialog.DefaultExt = this._defaultExt;
            openFileDialog.RestoreDirectory = true;

            var returnValue = openFileDialog.ShowDialog();
            filePath = openFileDialog.FileName;
            openFileDialog = null;

            return returnValue;
        }
    }
}
