using System.IO;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// The directory's cache file in the local data folder (RemotedCSVDirectoryService keeps it).
    /// </summary>
    public static class CacheFileMemory
    {
        public static void DeleteCacheFile()
        {
            if (File.Exists(RemotedCSVDirectoryService.CacheFilePath))
                File.Delete(RemotedCSVDirectoryService.CacheFilePath);
        }
    }
}
