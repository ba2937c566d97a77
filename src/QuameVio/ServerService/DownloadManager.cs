using System.IO;
using UnityEngine;

namespace QuameVio.ServerService
{
    /// <summary>
    /// Keeps the files that the game downloads in one folder under the app's data path.
    /// </summary>
    public class DownloadManager
    {
        public static readonly DownloadManager Instance = new DownloadManager();

        public string LocalFolder { get { return Path.Combine(Application.persistentDataPath, "Downloads"); } }

        /// <summary>
        /// Where a downloaded file of that name is kept; the file may not be there yet.
        /// </summary>
        public string GetLocalPath(string filename)
        {
            return Path.Combine(LocalFolder, filename);
        }
    }
}
