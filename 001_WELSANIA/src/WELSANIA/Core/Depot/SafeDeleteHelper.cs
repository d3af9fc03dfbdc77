using System.IO;

namespace WELSANIA.Core.Depot
{
    public static class SafeDeleteHelper
    {
        /// <summary>
        /// Deletes the file outright when it exists; nothing is moved to a recycle bin. A missing
        /// file is ignored.
        /// </summary>
        public static void DeleteOrSendToRecycleBin(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
    }
}
