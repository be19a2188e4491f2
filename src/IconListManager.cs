using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DirectXchange
{
    /// <summary>
    /// Keeps one icon per file extension in a small and a large image list, at the same index in both.
    /// </summary>
    public class IconListManager
    {
        private Hashtable _extensionList = new Hashtable();
        private ImageList _smallImageList;
        private ImageList _largeImageList;

        public IconListManager(ImageList smallImageList, ImageList largeImageList)
        {
            _smallImageList = smallImageList;
            _largeImageList = largeImageList;
        }

        /// <summary>
        /// Gives the image index for the type of the file at filePath, adding its icon the first
        /// time the extension is seen. The path may name an entry inside an archive, so the file
        /// is not read; every type gets the system's generic icon, as Mono has no file-type icons.
        /// </summary>
        /// <param name="filePath">Path of the file</param>
        /// <returns>The index of the icon in both image lists</returns>
        public int AddFileIcon(String filePath)
        {
            String extension = Path.GetExtension(filePath).ToLowerInvariant();

            if (!_extensionList.ContainsKey(extension))
            {
                _extensionList.Add(extension, _smallImageList.Images.Count);
                _smallImageList.Images.Add(SystemIcons.Application);
                _largeImageList.Images.Add(SystemIcons.Application);
            }

            return (int)_extensionList[extension];
        }
    }
}
