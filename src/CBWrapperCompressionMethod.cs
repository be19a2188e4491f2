using System;
using Xceed.Compression;

namespace DirectXchange
{
    /// <summary>
    /// An item of the compression method list: it shows its name and keeps its value in val.
    /// </summary>
    public class CBWrapperCompressionMethod
    {
        private String _name;
        public CompressionMethod val;

        public CBWrapperCompressionMethod(String name, CompressionMethod val)
        {
            _name = name;
            this.val = val;
        }

        public override String ToString()
        {
            return _name;
        }
    }
}
