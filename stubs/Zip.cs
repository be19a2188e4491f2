// Small replacement for Xceed.Zip (Xceed Zip is not served by any package registry): lists a zip
// archive's files and extracts them, handing the zip work on to the SharpZipLib package.
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xceed.FileSystem;

namespace Xceed.Zip
{
    public class ZipEvents
    {
        public event ByteProgressionEventHandler ByteProgression;

        internal void OnByteProgression(Object sender, Int64 processed, Int64 total)
        {
            if (ByteProgression != null)
                ByteProgression(sender, new ByteProgressionEventArgs(processed, total));
        }
    }

    /// <summary>
    /// A folder inside an archive. Only folders that hold listed entries are made, so they exist.
    /// </summary>
    public class ZippedFolder : AbstractFolder
    {
        internal ZippedFolder(String fullName) : base(fullName) { }

        public override Boolean Exists
        {
            get { return true; }
        }

        public override void Create()
        {
            throw new NotSupportedException("This replacement reads archives; it does not write them.");
        }
    }

    /// <summary>
    /// The root folder of a zip archive.
    /// </summary>
    public class ZipArchive : ZippedFolder
    {
        public ZipArchive(AbstractFile zipFile) : base(Path.DirectorySeparatorChar.ToString())
        {
            ZipPath = zipFile.FullName;
        }

        internal String ZipPath { get; private set; }

        public override Boolean IsRoot
        {
            get { return true; }
        }

        public String DefaultDecryptionPassword { get; set; }

        public AbstractFile[] GetFiles(Boolean recursive)
        {
            List<AbstractFile> files = new List<AbstractFile>();
            using (ZipFile zip = new ZipFile(ZipPath))
            {
                foreach (ZipEntry entry in zip)
                {
                    if (entry.IsFile && (recursive || entry.Name.IndexOf('/') < 0))
                        files.Add(new ZippedFile(this, entry));
                }
            }
            return files.ToArray();
        }
    }

    /// <summary>
    /// A file inside an archive. FullName is its path from the archive's root, starting with a
    /// separator.
    /// </summary>
    public class ZippedFile : AbstractFile
    {
        private readonly ZipArchive _archive;
        private readonly ZipEntry _entry;

        internal ZippedFile(ZipArchive archive, ZipEntry entry)
            : base(Path.DirectorySeparatorChar + entry.Name.Replace('/', Path.DirectorySeparatorChar))
        {
            _archive = archive;
            _entry = entry;
        }

        public String HostedFullName
        {
            get { return _archive.ZipPath + FullName; }
        }

        public Boolean Encrypted
        {
            get { return _entry.IsCrypted; }
        }

        public Int64 Size
        {
            get { return _entry.Size; }
        }

        public Int64 CompressedSize
        {
            get { return _entry.CompressedSize; }
        }

        /// <summary>
        /// The space saved by compression, as a percentage of Size.
        /// </summary>
        public Int32 CompressionRatio
        {
            get { return Size == 0 ? 0 : (Int32)(100 - CompressedSize * 100 / Size); }
        }

        public DateTime LastWriteDateTime
        {
            get { return _entry.DateTime; }
        }

        /// <summary>
        /// The MS-DOS attributes kept in the low byte of the entry's external attributes.
        /// </summary>
        public FileAttributes Attributes
        {
            get { return (FileAttributes)(_entry.ExternalFileAttributes & 0x27); }
        }

        public AbstractFolder ParentFolder
        {
            get
            {
                Int32 cut = FullName.LastIndexOf(Path.DirectorySeparatorChar);
                if (cut == 0)
                    return _archive;
                return new ZippedFolder(FullName.Substring(0, cut));
            }
        }

        /// <summary>
        /// Writes the entry's contents, decrypted with the archive's DefaultDecryptionPassword, to
        /// destination/Name. A wrong or missing password throws a ZipException.
        /// </summary>
        public void CopyTo(ZipEvents events, Object userData, AbstractFolder destination, Boolean replaceExistingFiles)
        {
            using (ZipFile zip = new ZipFile(_archive.ZipPath))
            {
                zip.Password = _archive.DefaultDecryptionPassword;
                using (Stream input = zip.GetInputStream(zip.GetEntry(_entry.Name)))
                using (FileStream output = new FileStream(Path.Combine(destination.FullName, Name),
                                                          replaceExistingFiles ? FileMode.Create : FileMode.CreateNew))
                {
                    Byte[] buffer = new Byte[81920];
                    Int64 written = 0;
                    Int32 read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        written += read;
                        events.OnByteProgression(this, written, Size);
                    }
                }
            }
        }
    }
}
