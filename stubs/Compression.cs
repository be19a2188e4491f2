// Stand-in for the enums of Xceed.Compression (Xceed Zip is not served by any package registry):
// the members that the send options dialog names.
namespace Xceed.Compression
{
    public enum CompressionLevel
    {
        None,
        Lowest,
        Normal,
        Highest
    }

    public enum CompressionMethod
    {
        Deflated,
        Deflated64,
        Stored
    }
}
