/*
 * Maps config ids to token strings loaded from a JSON config file, and can copy them into an
 * object's public fields by name. The dictionary is built lazily on the first read of Dic, or
 * right away when SetConfigFile switches to another file. Text comes from
 * Hot2LoadConfig2Downloader.GetConfigText, passes through Hot2ConfigTool.GetOriginalText, and is
 * read as a JSON object whose values carry tip and key fields.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

namespace Hot2
{
    public class Hot2Token
    {
        [UnityEngine.SerializeField]
        public string tip;
        [UnityEngine.SerializeField]
        public string key;
    }
    public class Hot2SDKTokenDicer
    {
        private Dictionary<string, Hot2Token> mdic;
        private string ConfigFile = "SDKTokenConfig";
        private void LoadConfig()
        {
            // Assigned first so that a failure below leaves Dic empty rather than null, and Dic
            // does not reload on every access.
            mdic = new Dictionary<string, Hot2Token>();
            try
            {
                // 加载原配置文件
                string strJson = Hot2LoadConfig2Downloader.GetConfigText(ConfigFile);
                string data = Hot2ConfigTool.GetOriginalText(strJson);
                mdic = DeserializeStringToDictionary<string, Hot2Token>(data);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("读取配置失败: " + ConfigFile + " " + e.Message);
            }
        }

        public Dictionary<string, Hot2Token> Dic
        {
            get
            {
                if (mdic == null)
                    LoadConfig();
                return mdic;
            }
        }

        private Dictionary<TKey, TValue> DeserializeStringToDictionary<TKey, TValue>(string jsonStr)
        {
            // Null or empty text yields an empty map and skips the deserializer.
            if (string.IsNullOrEmpty(jsonStr))
            {
                return new Dictionary<TKey, TValue>();
            }
            else
            {
                return JsonConvert.DeserializeObject<Dictionary<TKey, TValue>>(jsonStr);
            }
        }

        public string GetKey(string id)
        {
            // A missing id logs an error and returns null instead of throwing.
            if (Dic.ContainsKey(id))
                return Dic[id].key;
            else
            {
                UnityEngine.Debug.LogError("读取配置的Key是空的: " + id);
                return null;
            }
        }

        public void SetConfigFile(string configFile)
        {
            // Reloads only when the file name actually changes.
            if (ConfigFile != configFile)
            {
                ConfigFile = configFile;
                LoadConfig();
            }
        }

        public void UpdatetFields(object obj, string configFile)
        {
            SetConfigFile(configFile);
            UpdatetFields(obj);
        }

        public void UpdatetFields(object obj)
        {
            var type = obj.GetType();
            // GetFields returns public fields only, and each gets GetKey of its own name, so a
            // field with no matching id becomes null and a non-string field would make SetValue
            // throw.
            var fields = type.GetFields();
            foreach (var field in fields)
            {
                field.SetValue(obj, GetKey(field.Name));
            }
        }
    }
}
