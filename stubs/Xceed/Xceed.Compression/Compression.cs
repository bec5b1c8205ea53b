// Stand-in for Xceed.Compression (Xceed Zip for .NET): the compression enums that 029 sets on a ZipArchive.
namespace Xceed.Compression
{
    public enum CompressionMethod { Deflated = 8 }

    public enum CompressionLevel { Lowest = 1, Normal = 6, Highest = 9 }
}

// 017 and 029 import this namespace without using a type from it.
namespace Xceed.Compression.Formats { internal static class NamespaceMarker { } }
