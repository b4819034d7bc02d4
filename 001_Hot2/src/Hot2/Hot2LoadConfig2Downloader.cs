/*
 * Reads and downloads small config text files and icon images kept under the persistent data
 * folder, and turns three launch-config entries into yes/no flags. Config text is read from
 * persistentDataPath first and falls back to a Resources TextAsset when no downloaded copy exists,
 * so a successful DownloadFileConfig changes what later GetConfigText calls return. Downloads go
 * through Hot2Download with retry and are then handed to Hot2LoadAB2File.DoSaveAssetBundle with
 * the relative path as the key. The flag methods compare one config value to the literal 开启 and
 * return false on any exception.
 */
using UnityEngine;
using System.IO;
using UnityEngine.Networking;
using System;
using Cysharp.Threading.Tasks;
using BetterStreamingAssets;

namespace Hot2
{
    public class Hot2LoadConfig2Downloader
    {
        /// <summary>
        /// 获取 config 和 file-config 配置文件
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static string GetConfigText(string Name)
        {
            // Both the folder and the file name pass through GetFileName, so the disk path is the
            // mapped Config folder, then the mapped name plus .bytes, under persistentDataPath.
            string DirName = Hot2LoadAB2Config.GetFileName("Config");
            string VersionName = Hot2LoadAB2Config.GetFileName(Name);
            string persistentDataPath_url = Path.Combine(Application.persistentDataPath, DirName + "/" + VersionName + ".bytes");
            string result = "";
            // A downloaded copy wins; otherwise the Resources asset at the same relative path is
            // used without the extension, as Resources.Load expects, and if neither exists Load
            // returns null and reading .text throws, which Hot2SDKTokenDicer.LoadConfig catches.
            if (!File.Exists(persistentDataPath_url))
            {
                result = Resources.Load<TextAsset>(DirName + "/" + VersionName).text;
            }
            else
            {
                result = File.ReadAllText(persistentDataPath_url, System.Text.Encoding.UTF8);
            }
            return result;
        }
        /// <summary>
        /// 下载 config 和 file-config 配置文件
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static async UniTask<bool> DownloadFileConfig(string Name, int timeout = 0)
        {
            string DirName = Hot2LoadAB2Config.GetFileName("Config");
            string VersionName = Hot2LoadAB2Config.GetFileName(Name);
            // Same relative layout that GetConfigText builds, with the .bytes extension; unlike
            // DownloadIcon, fileUrl is left unset here.
            string filePath = DirName + "/" + VersionName + ".bytes";
            Hot2Download download = new Hot2Download();
            download.key = filePath;
            download.timeout = timeout;
            // Saving runs only after a successful download and its result replaces isSucceed, so
            // true means both the download and the save worked.
            bool isSucceed = await download.DownloadRequestRetry();
            if (isSucceed)
            {
                isSucceed = await Hot2LoadAB2File.DoSaveAssetBundle(download.key, download.data);
                Debug.Log(download.url);
            }
            return isSucceed;
        }

        /// <summary>
        /// 获取Icon图片
        public static async UniTask<Texture2D> GetIcon(string Name)
        {
            string DirName = "Icon";
            string persistentDataPath_url = Path.Combine(Application.persistentDataPath, DirName + "/" + Name);
            Texture2D texture2D = null;
            // Returns null without any request when the icon file is absent, so callers must
            // handle a null texture.
            if (!File.Exists(persistentDataPath_url))
            {
                return null;
            }
            UnityWebRequest request = UnityWebRequestTexture.GetTexture("file://" + persistentDataPath_url);
            try
            {
                await request.SendWebRequest();
                // Any request failure yields null instead of throwing.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    texture2D = null;
                }
                else
                {
                    texture2D = ((DownloadHandlerTexture)request.downloadHandler).texture;
                }
            }
            finally
            {
                // Disposing in finally releases the request even if the await throws; the texture
                // taken before disposal is what is returned.
                if (request != null)
                {
                    request.Dispose();
                }
            }
            return texture2D;
        }
        /// <summary>
        /// 下载Icon图片
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static async UniTask<bool> DownloadIcon(string Name, int timeout = 0)
        {
            string DirName = "Icon";
            string filePath = DirName + "/" + Name;
            Hot2Download download = new Hot2Download();
            download.key = filePath;
            download.timeout = timeout;
            // Icons are addressed under the platform folder, not under the versioned folder.
            download.fileUrl = Hot2LoadAB2Config.GetPlatformFolderURL(filePath);
            bool isSucceed = await download.DownloadRequestRetry();
            if (isSucceed)
            {
                isSucceed = await Hot2LoadAB2File.DoSaveAssetBundle(download.key, download.data);
                Debug.Log(download.url);
            }
            return isSucceed;
        }

        /// <summary>
        /// 返回是否可跳B
        /// </summary>
        /// <returns></returns>
        public static bool Config2IsGotoB()
        {
            // Any exception from the lookup is swallowed and the flag reads as off; only the exact
            // value 开启 turns it on.
            try
            {
                return Hot2ConfigTool.GetLaunchConfig2Key("跳转B包") == "开启";
            }
            catch(Exception)
            {

            }
            return false;
        }
        /// <summary>
        /// 返回是否强制升级
        /// </summary>
        /// <returns></returns>
        public static bool Config2IsGotoUpdate()
        {
            // Same rule as Config2IsGotoB, applied to the forced-upgrade entry.
            try
            {
                return Hot2ConfigTool.GetLaunchConfig2Key("强制升级版本") == "开启";
            }
            catch (Exception)
            {

            }
            return false;
        }
        /// <summary>
        /// 返回是否可进入推广界面
        /// </summary>
        /// <returns></returns>
        public static bool Config2IsShowFamily()
        {
            // Same rule again, for the promotion wall entry.
            try
            {
                return Hot2ConfigTool.GetLaunchConfig2Key("推广墙") == "开启";
            }
            catch (Exception)
            {

            }
            return false;
        }

    }
}
