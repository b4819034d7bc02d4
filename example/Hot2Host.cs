using System.IO;
using Hot2;
using UnityEngine;

/// <summary>
/// The host's part for Hot2: the settings Unity takes from the player, and config files authored
/// as the publisher would, encrypted with the project's own Hot2AESTool.
/// </summary>
public static class Hot2Host
{
    public static void UseFolder(string root)
    {
        Application.identifier = "com.example.bingo";
        Application.version = "1.0.0";
        Application.persistentDataPath = Path.Combine(root, "persistent");
        Application.streamingAssetsPath = Path.Combine(root, "StreamingAssets");
        Application.resourcesPath = Path.Combine(root, "Resources");
        Hot2LoadAB2Config.WebMode = Hot2WebMode.Local;
    }

    /// <summary>
    /// Saves text as Config/name.bytes under folder, encrypted the way AesDecryptConfig reads it.
    /// </summary>
    public static void WriteConfig(string folder, string name, string text)
    {
        string path = Path.Combine(folder, Hot2LoadAB2Config.GetFileName("Config"), Hot2LoadAB2Config.GetFileName(name) + ".bytes");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, new string(Hot2AESTool.Encrypt(Hot2AESTool.AesEncrypt(text, Hot2AESTool.GetAesKey()), Application.identifier)));
    }
}
