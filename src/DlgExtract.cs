/*
 * Shows the zip archive carried in the attachments of the selected Outlook message and lets the
 * user extract, view or drag out its entries. After the form loads, a one-shot timer runs
 * ExtractAttachments. It finds every message in the same folder that shares the first message's
 * filename property, saves all their attachments into a DirectXchange folder under the temp path,
 * and returns the expected zip path. OpenZipFile then loads that archive, and FillFileList lists
 * its entries. The extract button, context menu and double click all lead into UnzipFiles, which
 * copies entries out through the shared ZipEvents so the progress bar follows the bytes. _zipRoot
 * and _encrypted are set while the archive opens and are read during extraction, so extraction
 * depends on a successful open.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using Xceed.FileSystem;
using Xceed.Zip;
using Redemption;
using Interop.Outlook;

namespace DirectXchange
{

    /// <summary>
    /// This dialog file represents the Extract Window
    /// </summary>
    public class DlgExtract : System.Windows.Forms.Form
    {
        // Xceed variables 
        private ZipEvents _zipEvents = new ZipEvents();
        /// <summary>
        /// Archive opened by OpenZipFile; FillFileList enumerates it and UnzipFiles sets its
        /// decryption password, so it stays null until a zip has opened.
        /// </summary>
        private ZipArchive _zipRoot;

        // Outlook variables
        private _Application _olApp;

        //Redemption variables
        MAPIUtils _maputils;

        // other variables
        private System.Windows.Forms.ImageList _smallImageList = new System.Windows.Forms.ImageList();
        /// <summary>
        /// Both image lists are handed to IconListManager and to the list view in the constructor,
        /// so icons added through the manager show up in both views.
        /// </summary>
        private System.Windows.Forms.ImageList _largeImageList = new System.Windows.Forms.ImageList();
        /// <summary>
        /// Adds each entry's icon, looked up by its hosted name, and returns the image index used
        /// when a list item is built.
        /// </summary>
        private IconListManager _iconListManager;
        private long _totalCompressedSize = 0;
        private DirectXchange.ListViewColumnSorter _lvwColumnSorter;
        /// <summary>
        /// Only holds an object while ItemDrag is inside DoDragDrop; QueryContinueDrag writes to it
        /// during that time.
        /// </summary>
        private ShellDataObject dataObj = null;
        /// <summary>
        /// Filled from the password dialog at the start of an extraction and applied to the archive
        /// only for entries that are encrypted.
        /// </summary>
        private string _password;
        /// <summary>
        /// Cleared before each archive is loaded and set by FillFileList if any entry is encrypted;
        /// it decides whether UnzipFiles asks for a password.
        /// </summary>
        private bool _encrypted = false;
        /// <summary>
        /// Program launched by the view command for files whose extension has no registered type;
        /// the extracted file's path is passed to it as one quoted argument.
        /// </summary>
        private string _viewerpath;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel status;
        private System.Windows.Forms.ToolStripProgressBar progress;
        internal System.Windows.Forms.SaveFileDialog UnzipFilesDialog;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuViewFile;
        private System.Windows.Forms.ToolStripMenuItem mnuExtractFile;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnExtract;
        private System.Windows.Forms.ToolStripButton btnClose;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnOptions;
        internal System.Windows.Forms.ListView ZipContentsList;
        internal System.Windows.Forms.ColumnHeader FilenameColumn;
        internal System.Windows.Forms.ColumnHeader LastWriteColumn;
        internal System.Windows.Forms.ColumnHeader SizeColumn;
        internal System.Windows.Forms.ColumnHeader CompSizeColumn;
        internal System.Windows.Forms.ColumnHeader RatioColumn;
        internal System.Windows.Forms.ColumnHeader AttributesColumn;
        private System.Windows.Forms.ColumnHeader PathColumn;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnHelp;


        /// <summary>
        /// Default Constructor
        /// </summary>
        public DlgExtract()
        {
            // The designer must run first, because the lines below configure ZipContentsList,
            // which it creates.
            InitializeComponent();

            // The 32-bit depth keeps the alpha channel of shell icons; both lists use the same
            // depth and differ only in size, 16 for small and 32 for large.
            _smallImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            _largeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;

            _smallImageList.ImageSize = new System.Drawing.Size(16, 16);
            _largeImageList.ImageSize = new System.Drawing.Size(32, 32);

            _iconListManager = new IconListManager(_smallImageList, _largeImageList);

            ZipContentsList.SmallImageList = _smallImageList;
            ZipContentsList.LargeImageList = _largeImageList;

            // Set the Listview control's sorter object.
            _lvwColumnSorter = new ListViewColumnSorter();
            // Assigning the sorter makes the list sort through it; ColumnClick then changes its
            // column and order and calls Sort.
            ZipContentsList.ListViewItemSorter = _lvwColumnSorter;
        }

        /// <summary>
        /// 2nd Constructor
        /// </summary>
        /// <param name="olApp">The outlook application object</param>
        public DlgExtract(Interop.Outlook._Application olApp) : this()
        {
            // Used by ExtractAttachments to reach the active explorer selection and the MAPI
            // namespace, so the parameterless constructor alone is not enough for extraction.
            this._olApp = olApp;
        }

        /// <summary>
        /// Store the viewer path to this form
        /// </summary>
        public string ViewerPath
        {
            // Must be set before a file with no registered type is viewed, since mnuViewFile_Click
            // launches this path.
            set { _viewerpath = value; }
            get { return _viewerpath; }
        }

        #region Event Handlers

        /// <summary>
        /// Form loader
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event Arguments</param>
        private void DlgExtract_Load(object sender, System.EventArgs e)
        {
            status.Text = "Ready";
            progress.Visible = false;

            // Every CopyTo in UnzipFiles passes _zipEvents, so this one subscription drives the
            // progress bar for all extractions.
            _zipEvents.ByteProgression += new Xceed.FileSystem.ByteProgressionEventHandler(this.zipEvents_ByteProgression);
            // Created here and released in DlgExtract_FormClosed; ExtractAttachments needs it to
            // turn the byte arrays of IDs into strings.
            _maputils = new MAPIUtils();
            // Extraction is started from the timer, not from Load, so the form appears before the
            // attachment work blocks the UI thread.
            timer.Enabled = true;
        }

        /// <summary>
        /// Form Closed Event Handler
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event Arguments</param>
        private void DlgExtract_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Cleanup runs before the COM reference is released; the check covers a form that was
            // closed before Load created the object.
            if (_maputils != null)
            {
                _maputils.Cleanup();
                if (Marshal.IsComObject(_maputils)) Marshal.ReleaseComObject(_maputils);
            }
        }

        /// <summary>
        /// Button Close click event
        /// Closes form
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event Arguments</param>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            // Hides the form rather than closing it, so the MAPIUtils cleanup in FormClosed does
            // not run from this button.
            this.Visible = false;
        }

        /// <summary>
        /// Button Extract click event
        /// Extracts the Attachments from Outlook
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event Arguments</param>
        private void btnExtract_Click(object sender, System.EventArgs e)
        {
            // Asks for a destination and extracts either the selection or, with nothing selected,
            // every entry.
            UnzipFiles();
        }

        /// <summary>
        /// Timer Tick event
        /// Opens the 1st zip file
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event Arguments</param>
        private void timer_Tick(object sender, EventArgs e)
        {
            String zipFilename;

            // Disabled first so the tick runs only once, even though the work below blocks for a
            // long time.
            timer.Enabled = false;
            progress.Visible = true;

            // A null result means the message has no filename property; the form then stays open
            // with an empty list.
            zipFilename = ExtractAttachments();            

            if (zipFilename != null)
            {
                // A zip that is missing or fails to open closes the form after OpenZipFile has
                // shown its message.
                if (!OpenZipFile(zipFilename))
                    Close();
            }
        }
        
        #endregion
        
        /// <summary>
        /// Extracts the Outlook Attachments
        /// </summary>
        /// <returns>The ZIP file to open</returns>
        private String ExtractAttachments()
        {
            // Our items
            Interop.Outlook._MailItem _olMailItem = null;
            Interop.Outlook.Selection _olSelection = null;
            Interop.Outlook._MailItem _olCopyMailItem = null;
            Interop.Outlook.Attachments attachments = null;
            SafeMailItem _rdoMailItem;
            Interop.Outlook.MAPIFolder _olFolder;
            MAPITable _rdoMAPITable;
            TableFilter _filter;
            RestrictionProperty _prop;
            int _proptag;
            object[] _row = null;
            object[] _entryIdBytes;
            object[] _storeIdBytes;
            object _targetEntryId;
            object _targetStoreId;
            string _filenametemplate;

            // get selected item in explorer
            _olSelection = _olApp.ActiveExplorer().Selection;
            // Outlook collections are 1-based, so this is the first selected item; any other
            // selected items are ignored.
            _olMailItem = (Interop.Outlook._MailItem)_olSelection[1];

            // find first item with appropriate custom property
            _rdoMailItem = new SafeMailItemClass();
            // Reading the named property goes through the Redemption wrapper around the Outlook
            // item.
            _rdoMailItem.Item = _olMailItem;

            // Resolves the named property to an ID; the GUID and name are passed as given, and the
            // same tag is used later for the folder restriction.
            _proptag = _rdoMailItem.GetIDsFromNames("{00020386-0000-0000-C000-000000000046}", "x-DirectXchange-Filename");
            // MAPI property tags carry their value type in the low 16 bits, and the ID returned
            // for the name has a type code ORed in here so get_Fields can read the value, which is
            // then cast to string.
            _proptag = _proptag | 0x0000001E;

            _filenametemplate = (string)_rdoMailItem.get_Fields(_proptag);

            // A message without this property is not an archive message, so the user is warned and
            // nothing further happens.
            if (_filenametemplate == null)
            {
                MessageBox.Show("There are no DirectXchange archives in this message.", "DirectXchange: Warning",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            status.Text = "Extracting file(s)...";
            this.Cursor = Cursors.WaitCursor;

            // The search is limited to the folder that holds the selected message.
            _olFolder = (Interop.Outlook.MAPIFolder)_olMailItem.Parent;
            _rdoMAPITable = new Redemption.MAPITable();
            _rdoMAPITable.Item = _olFolder.Items;
            _filter = _rdoMAPITable.Filter;
            _filter.Clear();
            // The restriction keeps only the folder items whose filename property equals the
            // selected message's value. That gathers every message of the same transmission,
            // including the selected one.
            _prop = (RestrictionProperty)_filter.SetKind(RestrictionKind.rkProperty);
            _prop.relop = PropsRelop.relop_EQ;
            _prop.ulPropTag = _proptag;
            _prop.lpProp = _filenametemplate;
            // Applies the filter so the rows read below are only the matching messages.
            _filter.Restrict();

            // now list all the matching items in this folder by their unique id
            _rdoMAPITable.Columns = new object[] { 0x0FFF0102, 0x0FFB0102, 0x001A001E };
            _rdoMAPITable.GoToFirst();
            // GetRow returns null after the last matching row, which ends the loop; with no
            // matches the body never runs.
            do
            {
                _row = (object[])_rdoMAPITable.GetRow();
                
                if (_row != null)
                {
                    // release the previous match's message and attachments before taking the next
                    if (_olCopyMailItem != null && Marshal.IsComObject(_olCopyMailItem)) Marshal.ReleaseComObject(_olCopyMailItem);
                    if (attachments != null && Marshal.IsComObject(attachments)) Marshal.ReleaseComObject(attachments);
                    _entryIdBytes = (object[])_row[0];
                    _storeIdBytes = (object[])_row[1];
                    // The raw ID bytes are converted to the string form that GetItemFromID takes.
                    _targetEntryId = _maputils.HrArrayToString(_entryIdBytes);
                    _targetStoreId = _maputils.HrArrayToString(_storeIdBytes);
                    _olCopyMailItem = (Interop.Outlook._MailItem)_olApp.GetNamespace("MAPI").GetItemFromID((string)_targetEntryId, _targetStoreId);
                    attachments = _olCopyMailItem.Attachments;
                    // Each attachment is saved under its bare file name into the shared temp
                    // folder, so parts from all matching messages end up side by side. A later
                    // part with the same name replaces an earlier one.
                    for (int i = attachments.Count; i >= 1; i--)
                    {
                        string path = System.IO.Path.GetTempPath() + "DirectXchange\\";
                        attachments[i].SaveAsFile(path + System.IO.Path.GetFileName(attachments[i].FileName));
                    }
                }
            }
            while (_row != null);

            // release them all gracefully
            if (_rdoMailItem != null && Marshal.IsComObject(_rdoMailItem)) Marshal.ReleaseComObject(_rdoMailItem);
            // The COM objects are released explicitly so Outlook does not keep the items and the
            // table alive until garbage collection.
            if (_olMailItem != null && Marshal.IsComObject(_olMailItem)) Marshal.ReleaseComObject(_olMailItem);
            if (_rdoMAPITable != null && Marshal.IsComObject(_rdoMAPITable)) Marshal.ReleaseComObject(_rdoMAPITable);
            if (_filter != null && Marshal.IsComObject(_filter)) Marshal.ReleaseComObject(_filter);
            if (_prop != null && Marshal.IsComObject(_prop)) Marshal.ReleaseComObject(_prop);
            if (_olFolder != null && Marshal.IsComObject(_olFolder)) Marshal.ReleaseComObject(_olFolder);
            if (_olCopyMailItem != null && Marshal.IsComObject(_olCopyMailItem)) Marshal.ReleaseComObject(_olCopyMailItem);
            if (attachments != null && Marshal.IsComObject(attachments)) Marshal.ReleaseComObject(attachments);

            // Get the file name to open
            String zipFilename = System.IO.Path.GetTempPath() + "DirectXchange\\" + System.IO.Path.GetFileName(_filenametemplate) + ".zip";

            // Prepare form
            status.Text = "Extracting file(s)...done";
            this.Cursor = Cursors.Default;

            // The zip path is derived from the property value. For example, a value of
            // "reports\q1" gives "%TEMP%\DirectXchange\q1.zip", since GetFileName keeps only the
            // last segment and ".zip" is appended.
            return zipFilename;
        }

        /// <summary>
        /// Opens the zip file and fills the list
        /// </summary>
        /// <param name="zipFilename">Filename of the zip to open</param>
        private bool OpenZipFile(string zipFilename)
        {
            // Stays false unless the archive exists and its list was filled, which tells
            // timer_Tick to close the form.
            bool opened = false;

            try
            {
                // If the zip is absent, it is taken to mean that not every message of the
                // transmission has arrived to supply its attachments.
                DiskFile zipFile = new DiskFile(zipFilename);
                
                // Only allow complete zips.
                if (zipFile.Exists)
                {
                    // Reset before FillFileList so a flag from an earlier archive does not carry
                    // over.
                    _encrypted = false;

                    _zipRoot = new ZipArchive(zipFile);

                    FillFileList();

                    status.Text = "Zip archive opened";

                    opened = true;
                }
                else
                {
                    MessageBox.Show("There is a problem opening the archive. Please be sure all the messages have arrived that make up this transmission.",
                        "DirectXchange: Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening or listing shows the exception text and returns false.
                MessageBox.Show(ex.Message);
            }

            return opened;
        }

        /// <summary>
        /// Fills the file list with all of the items in the archive
        /// </summary>
        private void FillFileList()
        {
            this.Cursor = Cursors.WaitCursor;

            // Cleared even when no archive is open, leaving an empty list.
            ZipContentsList.Items.Clear();

            if (_zipRoot != null)
            {
                // Lock ListView updates all at once, makes for better performance.
                try
                {
                    // BeginUpdate and EndUpdate bracket the adds, and EndUpdate sits in finally so
                    // the list repaints even if an entry throws.
                    ZipContentsList.BeginUpdate();

                    try
                    {
                        // GetFiles(true) walks subfolders too, so nested entries appear as flat
                        // rows with their folder in the path column.
                        foreach (AbstractFile entry in _zipRoot.GetFiles(true))
                        {
                            ZippedFile file = (ZippedFile)entry;

                            String path = file.FullName;
                            // Keeps only the folder part of the full name. For example, FullName
                            // "/docs/a.txt" with Name "a.txt" gives "/docs/".
                            path = path.Substring(0, path.Length - file.Name.Length);

                            ZipContentsList.Items.Add(new ZipContentsItem(file,
                                                                          _iconListManager.AddFileIcon(file.HostedFullName), path));

                            if (file.Encrypted)
                                _encrypted = true;

                            // For progress bar.
                            _totalCompressedSize += file.CompressedSize;
                        }
                    }
                    finally
                    {
                        ZipContentsList.EndUpdate();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            
                progress.Visible = false;
            }

            // Small optimization. If we use auto-resizing method,
            // we get around 50ms delay between each call.
            foreach (ColumnHeader header in ZipContentsList.Columns)
            {
                // A width of -2 makes WinForms size each column to fit both its contents and its
                // header text.
                header.Width = -2;  // Column width with column heading width auto resize.
            }

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Unzips the files into their destination folder
        /// </summary>
        private void UnzipFiles()
        {
            // The save dialog serves as a folder picker: only the directory of the chosen file
            // name is used, and the name itself is discarded.
            if (UnzipFilesDialog.ShowDialog() == DialogResult.OK)
            {
                if (ZipContentsList.SelectedItems.Count == 0)
                {
                    // With nothing selected, the whole archive is extracted.
                    UnzipFiles(System.IO.Path.GetDirectoryName(UnzipFilesDialog.FileName),
                        ZipContentsList.Items, false);
                }
                else
                {
                    UnzipFiles(System.IO.Path.GetDirectoryName(UnzipFilesDialog.FileName),
                        ZipContentsList.SelectedItems, false);
                }
            }
        }

        /// <summary>
        /// Unzips individual files from source to destination
        /// </summary>
        /// <param name="Destination">The destination to unzip to</param>
        /// <param name="Items">The files to unzip</param>
        /// <param name="overwrite">Flag: True = overwrite, False = ask</param>
        public void UnzipFiles(string Destination, ICollection Items, bool overwrite)
        {
            // Request extraction PW
            if (_encrypted)
            {
                // Asked once per call, before the loop, whenever any entry in the archive is
                // encrypted, even if the chosen items are not.
                DlgPassword pwDialog = new DlgPassword();
                pwDialog.ShowDialog();
                _password = pwDialog.Password;
                pwDialog.Dispose();
            }
            status.Text = "Unzipping file(s)...";
            progress.Visible = true;
            this.Cursor = Cursors.WaitCursor;

            // Do file unzip
            try
            {
                DiskFolder dest = new DiskFolder(Destination);
                AbstractFolder path;

                foreach (ZipContentsItem item in Items)
                {
                    // The password is set on the archive only for encrypted entries, just before
                    // they are copied.
                    if (item.File.Encrypted)
                        _zipRoot.DefaultDecryptionPassword = _password;

                    // Entries at the root go straight into the destination; nested entries get
                    // their folder tree recreated under it.
                    if (item.File.ParentFolder.IsRoot)
                    {
                        path = dest;
                    }
                    else
                    {
                        // Check for and create directory structure in destination folder
                        AbstractFolder dir = dest.GetFolder(item.File.ParentFolder.FullName.Substring(1));
                        // Substring(1) drops the leading separator so the folder is relative to
                        // the destination. For example, "/docs/sub" becomes "docs/sub" under dest.
                        if (!dir.Exists) dir.Create();
                        path = dir;
                    }

                    // When overwrite is false and the target already exists, the user chooses how
                    // to proceed; otherwise the entry is copied with replace set to true.
                    if (!overwrite && File.Exists(Destination + item.File.FullName))
                    {
                        DlgOverwrite dlgOverwrite = new DlgOverwrite(Destination + item.File.FullName, item.File);
                        dlgOverwrite.Owner = this;
                        dlgOverwrite.ShowDialog();

                        // Cancel stops the remaining items, No skips this one, Yes copies only
                        // this one, and Yes to All copies it and sets overwrite so later items
                        // skip the prompt.
                        if (dlgOverwrite.Result == DlgOverwrite.DlgOvrResult.resCancel)
                            break;
                        else if (dlgOverwrite.Result == DlgOverwrite.DlgOvrResult.resNo)
                            continue;
                        else if (dlgOverwrite.Result == DlgOverwrite.DlgOvrResult.resYes)
                        {
                            // Passing _zipEvents makes the copy raise ByteProgression, which moves
                            // the progress bar.
                            item.File.CopyTo(_zipEvents, null, path, true);
                            status.Text = "File(s) unzipped successfully";
                            continue;
                        }
                        else if (dlgOverwrite.Result == DlgOverwrite.DlgOvrResult.resYesAll)
                        {
                            item.File.CopyTo(_zipEvents, null, path, true);
                            status.Text = "File(s) unzipped successfully";
                            overwrite = true;
                        }
                    }
                    else
                    {
                        item.File.CopyTo(_zipEvents, null, path, true);
                        status.Text = "File(s) unzipped successfully";
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so items after the failing one are not extracted.
                MessageBox.Show("DirectXchange has encountered a problem extracting a file.\r\n\r\n" + ex.Message +
                    "\r\nPlease be sure all the messages have arrived that make up this transmission.", "DirectXchange: Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            
            // Reset UI
            status.Text = "Unzipping file(s)...done";
            progress.Visible = false;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Handler for updating the progress bar based upon the number
        /// of bytes read by Xceed
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event arguments</param>
        private void zipEvents_ByteProgression(object sender, ByteProgressionEventArgs e)
        {
            // Uses the percentage over all files, so the bar shows the whole extraction rather
            // than one entry.
            progress.Value = e.AllFilesBytes.Percent; // All files ALL tasks.
        }

        #region Drag and Drop Handlers

        /// <summary>
        /// Code to handle the column click
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event arguments</param>
        private void ZipContentsList_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if (e.Column == _lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (_lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
                {
                    // A second click on the sorted column flips the direction; a click on another
                    // column starts ascending.
                    _lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
                }
                else
                {
                    _lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                _lvwColumnSorter.SortColumn = e.Column;
                _lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            ZipContentsList.Sort();
        }

        /// <summary>
        /// Function to handle the item being dragged
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event arguments</param>
        private void ZipContentsList_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            // The data object lives in dataObj so QueryContinueDrag can update it while the drag
            // is in progress.
            dataObj = new ShellDataObject();
            dataObj.BaseDialog = this;
            string[] names = new string[ZipContentsList.SelectedItems.Count];

            for (int i = 0; i < ZipContentsList.SelectedItems.Count; i++)
            {
                // An empty placeholder file in the temp folder is made for each selected item, and
                // those paths form the file-drop list offered to the target.
                names[i] = CreateTemporaryFileName(ZipContentsList.SelectedItems[i].Text);
            }

            dataObj.SetData(DataFormats.FileDrop, names);
            dataObj.SetData("Preferred DropEffect", DragDropEffects.Move);
            // The flag is 1 during the drag and set to 0 by QueryContinueDrag right before the
            // drop.
            dataObj.SetData("InShellDragLoop", 1);

            // DoDragDrop blocks until the drag ends, so clearing dataObj afterward cannot affect
            // QueryContinueDrag.
            ZipContentsList.DoDragDrop(dataObj, DragDropEffects.Copy | DragDropEffects.Move);

            dataObj = null;
        }

        /// <summary>
        /// Function to handle the cancel/drop actions
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event arguments</param>
        private void ZipContentsList_QueryContinueDrag(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
        {
            // Escape cancels the drag.
            if (e.EscapePressed)
            {
                e.Action = System.Windows.Forms.DragAction.Cancel;
            }
            else
            {
                // A drop happens only once no modifier keys or mouse buttons are held, which means
                // the button was released; until then the drag continues.
                if ((e.KeyState == 0) && Control.MouseButtons == MouseButtons.None)
                {
                    dataObj.SetData("InShellDragLoop", 0);
                    e.Action = System.Windows.Forms.DragAction.Drop;
                }
                else
                {
                    e.Action = System.Windows.Forms.DragAction.Continue;
                }
            }
        }

        /// <summary>
        /// Function to create a temporary file name
        /// </summary>
        /// <param name="name">The file to create</param>
        private string CreateTemporaryFileName(string name)
        {
            string filepath;
            string tempDir;

            tempDir = Path.GetTempPath();
            // The name is appended directly to the temp path, so items with the same text map to
            // the same file.
            filepath = tempDir + name;

            // Create the file with default contents.
            StreamWriter writer = new StreamWriter(filepath);
            // Opening and closing the writer leaves a zero-length file, truncating any existing
            // file at that path.
            writer.Close();

            return filepath;
        }

        #endregion

        // Handle RMC options
        #region Context Menu Operations

        private void ZipContentsList_DoubleClick(object sender, EventArgs e)
        {
            // Double click behaves exactly like the View File menu item.
            mnuViewFile_Click(sender, e);
        }

        /// <summary>
        /// Extracts the selection to the temp folder, replacing existing files, then opens the
        /// first selected item there: with its registered handler if its type is known, otherwise
        /// with the viewer at ViewerPath.
        /// </summary>
        private void mnuViewFile_Click(object sender, EventArgs e)
        {
            // Passing overwrite as true skips the overwrite prompt, so the copy in temp is always
            // the one just extracted.
            UnzipFiles(Path.GetTempPath(), ZipContentsList.SelectedItems, true);
            string ext = Path.GetExtension(ZipContentsList.SelectedItems[0].Text);
            // For example, ".xyz" with no registry class gives "XYZ File", which matches the check
            // below, so ft becomes empty and the viewer opens it.
            string ft = GetFileType(ext);
            // GetFileType names a type with no association after its extension. Such a file goes to
            // the viewer.
            if (ft == ext.Substring(ext.LastIndexOf('.') + 1).ToUpper() + " File")
                ft = "";

            // Process the file
            Process proc = new Process();
            if (ft.Length > 0)
            {
                // A known type is started by its own path, so the shell picks the associated
                // program.
                proc.StartInfo.FileName = Path.GetTempPath() + ZipContentsList.SelectedItems[0].Text;
            }
            else
            {
                // The path is quoted so a temp path with spaces reaches the viewer as a single
                // argument.
                proc.StartInfo.FileName = _viewerpath;
                proc.StartInfo.Arguments = "\"" + Path.GetTempPath() + ZipContentsList.SelectedItems[0].Text + "\"";
            }

            // Mono finds xdg-open for a document but does not run it, so the document is handed to
            // xdg-open, the desktop's handler, here.
            if (ft.Length > 0 && Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // The document's path, quoted, becomes xdg-open's argument.
                proc.StartInfo.Arguments = "\"" + proc.StartInfo.FileName + "\"";
                proc.StartInfo.FileName = "xdg-open";
            }

            // Open the extracted file.
            proc.Start();
        }

        /// <summary>
        /// Works like the Extract button but uses only the selection; with nothing selected, the
        /// item loop has no entries and no files are written.
        /// </summary>
        private void mnuExtractFile_Click(object sender, EventArgs e)
        {
            if (UnzipFilesDialog.ShowDialog() == DialogResult.OK)
            {
                UnzipFiles(System.IO.Path.GetDirectoryName(UnzipFilesDialog.FileName),
                    ZipContentsList.SelectedItems, false);
            }
        }
        #endregion

        /// <summary>
        /// Looks up the install folder from the product's key under HKEY_CURRENT_USER and opens the
        /// compiled help file found there.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            string installdir = null;
            RegistryKey regkey = null;

            regkey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Quaroro Software\\DirectXchange");
            if (regkey != null)
            {
                // A missing value yields null, which leads to the warning below.
                installdir = (string)regkey.GetValue("InstallDir", null);
                regkey.Close();
            }

            if (installdir != null)
            {
                Help.ShowHelp(this, installdir + "\\DirectXchange.chm");
            }
            else
            {
                MessageBox.Show("Cannot find the help file. Please contact Quaroro Support", "DirectXchange: Warning",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #region File Association Info

        /// <summary>
        /// Gets the type of file
        /// </summary>
        /// <param name="ext">The filename extension</param>
        /// <returns>The file type</returns>
        public string GetFileType(string ext)
        {
            // Returns the friendly type name of an extension from HKEY_CLASSES_ROOT, or "EXT File"
            // when the extension has no class, which mnuViewFile_Click treats as having no
            // handler.
            RegistryKey classRoot = null;
            RegistryKey extKey = null;
            string result = "";

            try
            {
                classRoot = Registry.ClassesRoot;
                extKey = classRoot.OpenSubKey(ext);
                // GetValue returns ext itself as the fallback when the key has no default value,
                // so matching ext means there is no class name to follow.
                if (extKey != null && (string)extKey.GetValue("", ext) != ext)
                {
                    // Follows the extension's default value to the class key, whose default value
                    // is the friendly name; a missing class key leaves the result empty.
                    extKey = classRoot.OpenSubKey((string)extKey.GetValue("", ext));
                    if (extKey != null)
                        result = (string)extKey.GetValue("", "");
                }
                else
                {
                    // Builds the fallback name from the text after the last dot. For example,
                    // ".txt" gives "TXT File".
                    result = ext.Substring(ext.LastIndexOf('.') + 1).ToUpper() + " File";
                }

                return result;
            }
            finally
            {
                if (extKey != null)
                    extKey.Close();

                if (classRoot != null)
                    classRoot.Close();
            }
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the COM objects are released in
            // FormClosed and ExtractAttachments.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The save dialog is set up as a folder chooser, with an instruction in place of the file
        /// name and the overwrite prompt turned off. The timer keeps its default interval, and
        /// Options with its separator are hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuViewFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuExtractFile = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.status = new System.Windows.Forms.ToolStripStatusLabel();
            this.progress = new System.Windows.Forms.ToolStripProgressBar();
            this.UnzipFilesDialog = new System.Windows.Forms.SaveFileDialog();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnExtract = new System.Windows.Forms.ToolStripButton();
            this.btnClose = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnOptions = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnHelp = new System.Windows.Forms.ToolStripButton();
            this.ZipContentsList = new System.Windows.Forms.ListView();
            this.FilenameColumn = new System.Windows.Forms.ColumnHeader();
            this.LastWriteColumn = new System.Windows.Forms.ColumnHeader();
            this.SizeColumn = new System.Windows.Forms.ColumnHeader();
            this.CompSizeColumn = new System.Windows.Forms.ColumnHeader();
            this.RatioColumn = new System.Windows.Forms.ColumnHeader();
            this.AttributesColumn = new System.Windows.Forms.ColumnHeader();
            this.PathColumn = new System.Windows.Forms.ColumnHeader();
            this.contextMenu.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuViewFile,
            this.mnuExtractFile});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(140, 48);
            // 
            // mnuViewFile
            // 
            this.mnuViewFile.Name = "mnuViewFile";
            this.mnuViewFile.Size = new System.Drawing.Size(139, 22);
            this.mnuViewFile.Text = "View File...";
            this.mnuViewFile.Click += new System.EventHandler(this.mnuViewFile_Click);
            // 
            // mnuExtractFile
            // 
            this.mnuExtractFile.Name = "mnuExtractFile";
            this.mnuExtractFile.Size = new System.Drawing.Size(139, 22);
            this.mnuExtractFile.Text = "Extract File";
            this.mnuExtractFile.Click += new System.EventHandler(this.mnuExtractFile_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.status,
            this.progress});
            this.statusStrip1.Location = new System.Drawing.Point(0, 357);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(548, 22);
            this.statusStrip1.TabIndex = 6;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // status
            // 
            this.status.AutoSize = false;
            this.status.Name = "status";
            this.status.Size = new System.Drawing.Size(220, 17);
            this.status.Text = "Ready";
            this.status.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progress
            // 
            this.progress.AutoSize = false;
            this.progress.Name = "progress";
            this.progress.Size = new System.Drawing.Size(120, 16);
            // 
            // UnzipFilesDialog
            // 
            this.UnzipFilesDialog.AddExtension = false;
            this.UnzipFilesDialog.FileName = "Go to destination folder and press Save";
            this.UnzipFilesDialog.Filter = "All Files (*.*)|*.*";
            this.UnzipFilesDialog.OverwritePrompt = false;
            this.UnzipFilesDialog.RestoreDirectory = true;
            this.UnzipFilesDialog.Title = "Select destination folder...";
            // 
            // timer
            // 
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnExtract,
            this.btnClose,
            this.toolStripSeparator1,
            this.btnOptions,
            this.toolStripSeparator2,
            this.btnHelp});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(548, 25);
            this.toolStrip1.TabIndex = 7;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnExtract
            // 
            this.btnExtract.Image = global::DirectXchange.Properties.Resources.impt_16;
            this.btnExtract.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExtract.Name = "btnExtract";
            this.btnExtract.Size = new System.Drawing.Size(86, 22);
            this.btnExtract.Text = "Extract Files";
            this.btnExtract.Click += new System.EventHandler(this.btnExtract_Click);
            // 
            // btnClose
            // 
            this.btnClose.Image = global::DirectXchange.Properties.Resources.delete;
            this.btnClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(59, 22);
            this.btnClose.Text = "Cancel";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparator1.Visible = false;
            // 
            // btnOptions
            // 
            this.btnOptions.Image = global::DirectXchange.Properties.Resources.document_preferences;
            this.btnOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Size = new System.Drawing.Size(64, 22);
            this.btnOptions.Text = "Options";
            this.btnOptions.Visible = false;
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnHelp
            // 
            this.btnHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnHelp.Image = global::DirectXchange.Properties.Resources.help2;
            this.btnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(23, 22);
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // ZipContentsList
            // 
            this.ZipContentsList.AllowDrop = true;
            this.ZipContentsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.FilenameColumn,
            this.LastWriteColumn,
            this.SizeColumn,
            this.CompSizeColumn,
            this.RatioColumn,
            this.AttributesColumn,
            this.PathColumn});
            this.ZipContentsList.ContextMenuStrip = this.contextMenu;
            this.ZipContentsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ZipContentsList.FullRowSelect = true;
            this.ZipContentsList.Location = new System.Drawing.Point(0, 25);
            this.ZipContentsList.Name = "ZipContentsList";
            this.ZipContentsList.Size = new System.Drawing.Size(548, 332);
            this.ZipContentsList.TabIndex = 8;
            this.ZipContentsList.UseCompatibleStateImageBehavior = false;
            this.ZipContentsList.View = System.Windows.Forms.View.Details;
            this.ZipContentsList.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.ZipContentsList_QueryContinueDrag);
            this.ZipContentsList.DoubleClick += new System.EventHandler(this.ZipContentsList_DoubleClick);
            this.ZipContentsList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ZipContentsList_ColumnClick);
            this.ZipContentsList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ZipContentsList_ItemDrag);
            // 
            // FilenameColumn
            // 
            this.FilenameColumn.Text = "Filename";
            this.FilenameColumn.Width = 212;
            // 
            // LastWriteColumn
            // 
            this.LastWriteColumn.Text = "Modified";
            // 
            // SizeColumn
            // 
            this.SizeColumn.Text = "Size";
            // 
            // CompSizeColumn
            // 
            this.CompSizeColumn.Text = "Packed";
            // 
            // RatioColumn
            // 
            this.RatioColumn.Text = "Ratio";
            // 
            // AttributesColumn
            // 
            this.AttributesColumn.Text = "Attributes";
            // 
            // PathColumn
            // 
            this.PathColumn.Text = "Path";
            // 
            // DlgExtract
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(548, 379);
            this.Controls.Add(this.ZipContentsList);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.MinimumSize = new System.Drawing.Size(500, 390);
            this.Name = "DlgExtract";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DirectXchange - Extract Files";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DlgExtract_FormClosed);
            this.Load += new System.EventHandler(this.DlgExtract_Load);
            this.contextMenu.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
