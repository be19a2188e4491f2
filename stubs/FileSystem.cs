// Small replacement for Xceed.FileSystem (Xceed Zip is not served by any package registry): the
// items the Extract window names, the disk side of them, and the progress event of a copy.
using System;
using System.IO;

namespace Xceed.FileSystem
{
    public abstract class FileSystemItem
    {
        protected FileSystemItem(String fullName)
        {
            FullName = fullName;
        }

        public String FullName { get; private set; }

        public String Name
        {
            get { return Path.GetFileName(FullName); }
        }
    }

    public abstract class AbstractFile : FileSystemItem
    {
        protected AbstractFile(String fullName) : base(fullName) { }
    }

    public abstract class AbstractFolder : FileSystemItem
    {
        protected AbstractFolder(String fullName) : base(fullName) { }

        public virtual Boolean IsRoot
        {
            get { return false; }
        }

        public abstract Boolean Exists { get; }

        public abstract void Create();
    }

    public class DiskFile : AbstractFile
    {
        public DiskFile(String path) : base(path) { }

        public Boolean Exists
        {
            get { return File.Exists(FullName); }
        }
    }

    public class DiskFolder : AbstractFolder
    {
        public DiskFolder(String path) : base(path) { }

        public override Boolean Exists
        {
            get { return Directory.Exists(FullName); }
        }

        public override void Create()
        {
            Directory.CreateDirectory(FullName);
        }

        public AbstractFolder GetFolder(String relativeName)
        {
            return new DiskFolder(Path.Combine(FullName, relativeName));
        }
    }

    public delegate void ByteProgressionEventHandler(Object sender, ByteProgressionEventArgs e);

    public class ByteProgressionEventArgs : EventArgs
    {
        internal ByteProgressionEventArgs(Int64 processed, Int64 total)
        {
            AllFilesBytes = new ByteProgressionInfo(total == 0 ? 100 : (Int32)(processed * 100 / total));
        }

        public ByteProgressionInfo AllFilesBytes { get; private set; }
    }

    public class ByteProgressionInfo
    {
        internal ByteProgressionInfo(Int32 percent)
        {
            Percent = percent;
        }

        public Int32 Percent { get; private set; }
    }
}
