using System.IO;
using System.Windows.Forms;

namespace SelleLin
{
    /// <summary>
    /// File dialogs for reading and writing text files.
    /// </summary>
    public static class clsLog
    {
        public enum E_FileFilter { all, hex, text }

        /// <summary>
        /// Shows an open dialog, or a save dialog when save is set, with the filter; false on
        /// cancel. overwritePrompt asks before an existing file is replaced.
        /// </summary>
        public static bool FileDialog(E_FileFilter filter, ref string fileName, bool save, bool overwritePrompt)
        {
            FileDialog dlg;
            if (save) dlg = new SaveFileDialog() { OverwritePrompt = overwritePrompt };
            else dlg = new OpenFileDialog();
            using (dlg)
            {
                switch (filter)
                {
                    case E_FileFilter.hex: dlg.Filter = "Hex files (*.hex)|*.hex|All files (*.*)|*.*"; break;
                    case E_FileFilter.text: dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*"; break;
                    default: dlg.Filter = "All files (*.*)|*.*"; break;
                }
                dlg.FileName = fileName;
                if (dlg.ShowDialog() != DialogResult.OK) return false;
                fileName = dlg.FileName;
                return true;
            }
        }
        /// <summary>
        /// Asks where to save and writes the text there; false on cancel.
        /// </summary>
        public static bool FileDialogWrite(string text)
        {
            string fileName = "";
            if (!FileDialog(E_FileFilter.text, ref fileName, true, true)) return false;
            File.WriteAllText(fileName, text);
            return true;
        }
    }
}
