using System;
using System.IO;
using System.Windows.Forms;

namespace DirectXchange
{
    /// <summary>
    /// The data of a drag out of the Extract window. The file list names empty temp files while the
    /// drag goes on; when the drop target asks for it after the mouse button is released
    /// (InShellDragLoop 0), the dialog's selected items are extracted into the temp folder once, so
    /// that the files handed over have their contents.
    /// </summary>
    public class ShellDataObject : DataObject
    {
        private DlgExtract _baseDialog;
        private bool _extracted = false;

        /// <summary>
        /// The dialog that started the drag
        /// </summary>
        public DlgExtract BaseDialog
        {
            set { _baseDialog = value; }
            get { return _baseDialog; }
        }

        public override object GetData(string format, bool autoConvert)
        {
            if (format == DataFormats.FileDrop && !_extracted && Equals(base.GetData("InShellDragLoop", false), 0))
            {
                _extracted = true;
                _baseDialog.UnzipFiles(Path.GetTempPath(), _baseDialog.ZipContentsList.SelectedItems, true);
            }

            return base.GetData(format, autoConvert);
        }
    }
}
