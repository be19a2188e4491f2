// Stand-in for the mail client's object model (Interop.Outlook), a host program that cannot run
// here: one folder of messages, each with its internet headers and attached files, and the
// selection of the active explorer. The members are those the Extract window calls, and the least
// that fills them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Interop.Outlook
{
    public class _Application
    {
        private readonly Explorer _explorer = new Explorer();
        private readonly NameSpace _namespace;

        public _Application(MAPIFolder folder)
        {
            _namespace = new NameSpace(folder);
        }

        public Explorer ActiveExplorer()
        {
            return _explorer;
        }

        public NameSpace GetNamespace(String type)
        {
            return _namespace;
        }
    }

    public class Explorer
    {
        private readonly Selection _selection = new Selection();

        public Selection Selection
        {
            get { return _selection; }
        }
    }

    public class Selection
    {
        private readonly List<Object> _items = new List<Object>();

        public void Add(Object item)
        {
            _items.Add(item);
        }

        public Object this[Object index]
        {
            get { return _items[(Int32)index - 1]; }
        }
    }

    public class NameSpace
    {
        private readonly MAPIFolder _folder;

        internal NameSpace(MAPIFolder folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Finds a message by its entry id. The stand-in has one store, so the store id is not looked at.
        /// </summary>
        public Object GetItemFromID(String entryIDItem, Object entryIDStore)
        {
            foreach (_MailItem item in _folder.Items)
            {
                if (item.EntryID == entryIDItem)
                    return item;
            }
            throw new ArgumentException("No message has the entry id " + entryIDItem);
        }
    }

    public class MAPIFolder
    {
        private readonly Items _items;

        public MAPIFolder()
        {
            _items = new Items(this);
            StoreID = Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        public String StoreID { get; private set; }

        public Items Items
        {
            get { return _items; }
        }
    }

    public class Items : IEnumerable
    {
        private readonly MAPIFolder _folder;
        private readonly List<_MailItem> _items = new List<_MailItem>();

        internal Items(MAPIFolder folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Creates a new message in the folder.
        /// </summary>
        public _MailItem Add()
        {
            _MailItem item = new _MailItem(_folder);
            _items.Add(item);
            return item;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class _MailItem
    {
        private readonly Dictionary<String, String> _headers = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
        private readonly Attachments _attachments = new Attachments();

        internal _MailItem(MAPIFolder parent)
        {
            Parent = parent;
            EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        public String EntryID { get; private set; }

        public String MessageClass
        {
            get { return "IPM.Note"; }
        }

        public Object Parent { get; private set; }

        /// <summary>
        /// The message's internet headers, by name.
        /// </summary>
        public Dictionary<String, String> Headers
        {
            get { return _headers; }
        }

        public Attachments Attachments
        {
            get { return _attachments; }
        }
    }

    public class Attachments
    {
        private readonly List<Attachment> _attachments = new List<Attachment>();

        public Int32 Count
        {
            get { return _attachments.Count; }
        }

        public Attachment this[Object index]
        {
            get { return _attachments[(Int32)index - 1]; }
        }

        /// <summary>
        /// Attaches a copy of the file at source.
        /// </summary>
        public Attachment Add(String source)
        {
            Attachment attachment = new Attachment(Path.GetFileName(source), File.ReadAllBytes(source));
            _attachments.Add(attachment);
            return attachment;
        }
    }

    public class Attachment
    {
        private readonly Byte[] _contents;

        internal Attachment(String fileName, Byte[] contents)
        {
            FileName = fileName;
            _contents = contents;
        }

        public String FileName { get; private set; }

        /// <summary>
        /// Writes the attached file to path. Like the mail client, it creates no folder.
        /// </summary>
        public void SaveAsFile(String path)
        {
            File.WriteAllBytes(path, _contents);
        }
    }
}
