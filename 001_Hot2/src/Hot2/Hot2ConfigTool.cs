/*
 * Turns encrypted configuration text into lookups. AesDecryptConfig removes two layers: first a
 * character XOR with the app identifier, then Base64 AES with the key from Hot2AESTool.GetAesKey.
 * Hot2Config applies this lazily to a JSON string dictionary. Hot2ConfigTool caches one instance
 * per CSV table and per named Hot2Config, loads each on first access and replaces it whenever an
 * Update method is called.
 */
using System.Collections.Generic;

namespace Hot2
{
    internal class AesDecryptConfig
    {
        public static string GetText(string text)
        {
            // The XOR step must come first, because its output is the Base64 text that AesDecrypt
            // expects.
            text = Hot2AESTool.Decrypt(text.ToCharArray(), UnityEngine.Application.identifier);
            var key = Hot2AESTool.GetAesKey();
            text = Hot2AESTool.AesDecrypt(text, key);
            return text;
        }
    }

    public class Hot2Config
    {
        public string Name = "";
        Dictionary<string, string> mConfig;
        /// <summary>
        /// The text is decrypted and parsed on the first read and then cached; changing Name
        /// afterwards does not reload it.
        /// </summary>
        Dictionary<string, string> nConfig { 
            get {
                if (mConfig == null)
                {
                    var text = AesDecryptConfig.GetText(Hot2LoadConfig2Downloader.GetConfigText(Name));
                    mConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
                }
                return mConfig;
            } 
        }

        public string GetValue(string key)
        {
            // A missing key throws KeyNotFoundException from the dictionary indexer.
            return nConfig[key];
        }
    }

    public class Hot2ConfigTool
    {
        public static Hot2Config WebConfig = new Hot2Config() { Name = "WebConfig" };
        public static Hot2SDKTokenDicer SDKTokenConfig = new Hot2SDKTokenDicer();
        static Dictionary<string, Hot2Config> ConfigMap = new Dictionary<string, Hot2Config>();

        static LaunchConfig mLaunchConfig;
        public static LaunchConfig GetLaunchConfig()
        {
            if(mLaunchConfig == null)
            {
                UpdateLaunchConfig();
            }
            return mLaunchConfig;
        }
        public static string GetLaunchConfig2Key(string key)
        {
            key = key.Trim();
            string result = "";
            // A missing row makes Find_参数 return null and the .数值 access throw. The catch turns
            // that, and any load or decryption failure, into an empty string.
            try
            {
                result = GetLaunchConfig().Find_参数(key).数值;
            }
            catch
            {
           }
            return result.Trim();
        }
        /// <summary>
        /// Builds a new LaunchConfig each time, so references obtained earlier keep the old rows.
        /// If decryption throws, mLaunchConfig stays as it was; if Load throws, the new partly
        /// filled instance is already stored and the getter will not reload it.
        /// </summary>
        public static void UpdateLaunchConfig()
        {
            var text = GetOriginalText(Hot2LoadConfig2Downloader.GetConfigText("LaunchConfig"));
            mLaunchConfig = new LaunchConfig();
            mLaunchConfig.Load(text);
        }

        static SDKTokenConfig mSDKTokenConfig;
        public static SDKTokenConfig GetSDKTokenConfig()
        {
            if(mSDKTokenConfig == null)
            {
                UpdateSDKTokenConfig();
            }
            return mSDKTokenConfig;
        }
        public static string GetSDKTokenConfig2Key(string key)
        {
            key = key.Trim();
            string result = "";
            try
            {
                result = GetSDKTokenConfig().Find_参数(key).数值;
            }
            catch
            {
            }
            return result.Trim();
        }
        /// <summary>
        /// Follows the same replace-on-update pattern as UpdateLaunchConfig, for the
        /// "SDKTokenConfig" table.
        /// </summary>
        public static void UpdateSDKTokenConfig()
        {
            var text = GetOriginalText(Hot2LoadConfig2Downloader.GetConfigText("SDKTokenConfig"));
            mSDKTokenConfig = new SDKTokenConfig();
            mSDKTokenConfig.Load(text);
        }

        static WebConfig mWebConfig;
        public static WebConfig GetWebConfig()
        {
            if (mWebConfig == null)
            {
                UpdateWebConfig();
            }
            return mWebConfig;
        }
        public static string GetWebConfig2Key(string key)
        {
            key = key.Trim();
            string result = "";
            try
            {
                result = GetWebConfig().Find_参数(key).数值;
            }
            catch
            {
            }
            return result.Trim();
        }
        /// <summary>
        /// This CSV table is separate from the WebConfig Hot2Config field, which reads the same
        /// name as JSON.
        /// </summary>
        public static void UpdateWebConfig()
        {
            var text = GetOriginalText(Hot2LoadConfig2Downloader.GetConfigText("WebConfig"));
            mWebConfig = new WebConfig();
            mWebConfig.Load(text);
        }

        static FamilyConfig mFamilyConfig;
        public static FamilyConfig GetFamilyConfig()
        {
            if (mFamilyConfig == null)
            {
                UpdateFamilyConfig();
            }
            return mFamilyConfig;
        }
        public static void UpdateFamilyConfig()
        {
            var text = GetOriginalText(Hot2LoadConfig2Downloader.GetConfigText("FamilyConfig"));
            mFamilyConfig = new FamilyConfig();
            mFamilyConfig.Load(text);
        }
        /// <summary>
        /// Returns the live row list of the cached FamilyConfig, loading it first if needed.
        /// </summary>
        public static List<FamilyConfig.Row> GetFamilyList() => GetFamilyConfig().GetRowList();

        public static string GetOriginalText(string text) => AesDecryptConfig.GetText(text);

        public static Hot2Config GetConfig(string keyname)
        {
            // Creates at most one Hot2Config per name, so each named config is decrypted and
            // parsed only once.
            if (!ConfigMap.ContainsKey(keyname))
            {
                ConfigMap[keyname] = new Hot2Config() { 
                    Name = keyname,
                };
            }
            return ConfigMap[keyname];
        }
    }
}
