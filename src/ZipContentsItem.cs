using System;
using System.IO;
using System.Windows.Forms;
using Xceed.Zip;

namespace DirectXchange
{
    /// <summary>
    /// A row of the Extract window's list: the file's name, then its Modified, Size, Packed, Ratio,
    /// Attributes and Path, in the order of the list's columns.
    /// </summary>
    public class ZipContentsItem : ListViewItem
    {
        private ZippedFile _file;

        public ZipContentsItem(ZippedFile file, int imageIndex, String path) : base(file.Name, imageIndex)
        {
            _file = file;

            this.SubItems.Add(file.LastWriteDateTime.ToString());
            this.SubItems.Add(file.Size.ToString());
            this.SubItems.Add(file.CompressedSize.ToString());
            this.SubItems.Add(file.CompressionRatio.ToString() + "%");
            this.SubItems.Add(AttributeLetters(file.Attributes));
            this.SubItems.Add(path);
        }

        /// <summary>
        /// The file in the archive that this row shows
        /// </summary>
        public ZippedFile File
        {
            get { return _file; }
        }

        private static String AttributeLetters(FileAttributes attributes)
        {
            String letters = String.Empty;
            if ((attributes & FileAttributes.ReadOnly) != 0) letters += "R";
            if ((attributes & FileAttributes.Hidden) != 0) letters += "H";
            if ((attributes & FileAttributes.System) != 0) letters += "S";
            if ((attributes & FileAttributes.Archive) != 0) letters += "A";
            return letters;
        }
    }
}
