/*
 * Writes downloaded bytes beneath the app's persistent folder and reports the outcome as a bool
 * rather than throwing.
 */
using System;
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Hot2
{
    public static class Hot2LoadAB2File
    {
        /// <summary>
        /// Saves downloaded bytes to persistentDataPath/key, where GetConfigText and GetIcon read
        /// them.
        /// </summary>
        public static async UniTask<bool> DoSaveAssetBundle(string key, byte[] data)
        {
            try
            {
                string path = Path.Combine(Application.persistentDataPath, key);
                // Creates any missing folders in the key's path first, because the write fails
                // when a folder is absent.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                await File.WriteAllBytesAsync(path, data);
                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged and turned into false, so callers must check the result.
                Debug.LogError("Save " + key + " failed: " + e.Message);
                return false;
            }
        }
    }
}
