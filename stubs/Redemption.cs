// Stand-in for Redemption, the library over the mail client's MAPI store, which cannot be had here.
// It works over the mail-client stand-in: named properties of the internet headers set read a
// message's headers, and a table lists the messages of a folder that a property restriction keeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Interop.Outlook;

namespace Redemption
{
    public enum RestrictionKind
    {
        rkProperty
    }

    public enum PropsRelop
    {
        relop_EQ
    }

    public class SafeMailItem
    {
        private const String InternetHeaders = "{00020386-0000-0000-C000-000000000046}";
        private static readonly List<String> _namedProperties = new List<String>();

        public Object Item { get; set; }

        /// <summary>
        /// Gives the tag of a named property, the same for the same name every time, with no type
        /// in its low word.
        /// </summary>
        public Int32 GetIDsFromNames(String propertySet, String name)
        {
            String key = propertySet.ToUpperInvariant() + "|" + name;
            if (!_namedProperties.Contains(key))
                _namedProperties.Add(key);
            return (0x8000 + _namedProperties.IndexOf(key)) << 16;
        }

        public Object get_Fields(Int32 propTag)
        {
            return GetProperty((_MailItem)Item, propTag);
        }

        internal static Object GetProperty(_MailItem item, Int32 propTag)
        {
            switch (propTag)
            {
                case 0x0FFF0102:
                    return ToBytes(item.EntryID);
                case 0x0FFB0102:
                    return ToBytes(((MAPIFolder)item.Parent).StoreID);
                case 0x001A001E:
                    return item.MessageClass;
            }

            Int32 index = ((propTag >> 16) & 0xFFFF) - 0x8000;
            if (index < 0 || index >= _namedProperties.Count)
                return null;
            String[] key = _namedProperties[index].Split('|');
            String value;
            if (key[0] == InternetHeaders && item.Headers.TryGetValue(key[1], out value))
                return value;
            return null;
        }

        private static Object[] ToBytes(String hex)
        {
            Object[] bytes = new Object[hex.Length / 2];
            for (Int32 i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }
    }

    public class SafeMailItemClass : SafeMailItem
    {
    }

    public class RestrictionProperty
    {
        public PropsRelop relop { get; set; }
        public Int32 ulPropTag { get; set; }
        public Object lpProp { get; set; }

        // relop_EQ is the one relation the stand-in has.
        internal Boolean Keeps(_MailItem item)
        {
            return Object.Equals(SafeMailItem.GetProperty(item, ulPropTag), lpProp);
        }
    }

    public class TableFilter
    {
        private RestrictionProperty _restriction;
        private RestrictionProperty _applied;

        public void Clear()
        {
            _restriction = null;
        }

        public Object SetKind(RestrictionKind kind)
        {
            _restriction = new RestrictionProperty();
            return _restriction;
        }

        public void Restrict()
        {
            _applied = _restriction;
        }

        internal Boolean Keeps(_MailItem item)
        {
            return _applied == null || _applied.Keeps(item);
        }
    }

    public class MAPITable
    {
        private readonly TableFilter _filter = new TableFilter();
        private IEnumerator _position;

        public Object Item { get; set; }

        public TableFilter Filter
        {
            get { return _filter; }
        }

        public Object[] Columns { get; set; }

        public void GoToFirst()
        {
            _position = ((Items)Item).GetEnumerator();
        }

        /// <summary>
        /// The requested columns of the next message that the filter keeps; null after the last.
        /// </summary>
        public Object GetRow()
        {
            while (_position.MoveNext())
            {
                _MailItem item = (_MailItem)_position.Current;
                if (!_filter.Keeps(item))
                    continue;
                Object[] row = new Object[Columns.Length];
                for (Int32 i = 0; i < row.Length; i++)
                    row[i] = SafeMailItem.GetProperty(item, (Int32)Columns[i]);
                return row;
            }
            return null;
        }
    }

    public class MAPIUtils
    {
        /// <summary>
        /// The hex text of an array of bytes, as entry ids are written.
        /// </summary>
        public String HrArrayToString(Object value)
        {
            StringBuilder hex = new StringBuilder();
            foreach (Object b in (IEnumerable)value)
                hex.Append(Convert.ToByte(b).ToString("X2"));
            return hex.ToString();
        }

        /// <summary>
        /// The stand-in holds no MAPI session, so there is nothing to release.
        /// </summary>
        public void Cleanup()
        {
        }
    }
}
