using System.IO;
using UnityEngine;

namespace Hot2
{
    /// <summary>
    /// Where configs and files are read from: the file name mode and the web address mode that the
    /// game sets.
    /// </summary>
    public static class Hot2LoadAB2Config
    {
        public static Hot2FileMode FileMode = Hot2FileMode.PT;
        public static Hot2WebMode WebMode;

#if UNITY_IOS
        public static string Platform { get { return "Ios"; } }
#else
        public static string Platform { get { return "Android"; } }
#endif

        public static string GetFileName(string name)
        {
            return FileMode == Hot2FileMode.HX ? Hot2AESTool.GetHXFileName(name) : name;
        }

        /// <summary>
        /// The local folder under streamingAssetsPath mirrors the bucket.
        /// </summary>
        public static string GetURL(string key)
        {
            if (WebMode == Hot2WebMode.AWS)
                return Hot2WebServer.Instance.GetRootUrl(key);
            return "file://" + Path.Combine(Application.streamingAssetsPath, key);
        }

        public static string GetPlatformFolderURL(string filePath)
        {
            if (WebMode == Hot2WebMode.AWS)
                return Hot2WebServer.Instance.GetPlatformFolderUrl(filePath);
            return "file://" + Path.Combine(Application.streamingAssetsPath, GetFileName(Platform), filePath);
        }
    }
}
