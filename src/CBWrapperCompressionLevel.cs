using System;
using Xceed.Compression;

namespace DirectXchange
{
    /// <summary>
    /// An item of the compression level list: it shows its name and keeps its value in val.
    /// </summary>
    public class CBWrapperCompressionLevel
    {
        private String _name;
        public CompressionLevel val;

        public CBWrapperCompressionLevel(String name, CompressionLevel val)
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
