/*
 * Static helpers that hash strings with MD5 and encrypt or decrypt data with AES and with a
 * repeating-key XOR. GetHXFileName and GetAesKey derive a name or a key from the app identifier
 * through the two MD5 formatters. The AES methods use such a key as UTF-8 bytes in ECB mode with
 * PKCS7 padding, and the string overloads add Base64 and UTF-8 conversion around the same steps
 * the byte overloads take. The XOR pair is its own inverse, so Decrypt(Encrypt(s, k), k) gives
 * back s.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Hot2
{
    /// <summary>
    /// AES 加密解密类
    /// </summary>
    public class Hot2AESTool
    {
        /// <summary>
        /// Hashes identifier + "." + the reversal of identifier + "." + s: identifier "a.b" and s
        /// "x" hash "a.b.x.b.a". A null or empty identifier falls back to Application.identifier.
        /// </summary>
        public static string GetHXFileName(string s, string identifier = null)
        {
            if (string.IsNullOrEmpty(identifier))
                identifier = Application.identifier;
            s = GetMD5_32(identifier + "." + string.Join("", (identifier + "." + s).ToCharArray().Reverse()));
            return s;
        }

        /// 获取MD5值
        public static string GetMD5_32(string s, string _input_charset = "utf-8")
        {
            // The charset name is resolved with Encoding.GetEncoding, so an unknown name throws
            // before any hashing.
            byte[] data = MD5.Create().ComputeHash(Encoding.GetEncoding(_input_charset).GetBytes(s));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                // Format "x" drops a leading zero, so PadLeft keeps two characters per byte (0x0A
                // becomes "0a"); the 16-byte hash gives 32 lowercase hex characters.
                builder.Append(data[i].ToString("x").PadLeft(2, '0'));
            }
            return builder.ToString();
        }

        public static string GetAesKey(string identifier = null, string version = "1.0.0")
        {
            if (string.IsNullOrEmpty(identifier))
                identifier = Application.identifier;
            // Identifier "a" with the default version hashes "a_a$a~1.0.0". The 16-character
            // result is 16 UTF-8 bytes, so it fits the AES methods as a 128-bit key.
            return MD5Encrypt16(identifier + "_" + identifier + "$" + identifier + "~" + version);
        }

        /// <summary>
        /// Md5加密(16位，大写)
        /// </summary>
        public static string MD5Encrypt16(string password)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
            // Keeps hash bytes 4 through 11. BitConverter writes them as uppercase pairs joined by
            // '-', and removing the dashes leaves 16 hex characters.
            return BitConverter.ToString(s, 4, 8).Replace("-", "");
        }

        /// <summary>
        /// AES加密方法
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <param name="key">密钥（必须为16、24或32位）</param>
        /// <returns></returns>
        public static string AesEncrypt(string str, string key)
        {
            // Null or empty input returns null instead of an encrypted padding block.
            if (string.IsNullOrEmpty(str))
                return null;
            Byte[] toEncryptArray = Encoding.UTF8.GetBytes(str);

            // The key's UTF-8 byte count must be 16, 24 or 32, or setting Key throws. ECB takes no
            // IV, so none is generated or stored with the output.
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateEncryptor();
            // PKCS7 always adds padding, so the output is the input rounded up to the next
            // multiple of 16 bytes: 5 bytes give 16 bytes (24 Base64 characters), and 16 bytes
            // give 32.
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            return Convert.ToBase64String(resultArray);
        }

        /// <summary>
        /// AES加密方法
        /// </summary>
        /// <param name="toEncryptArray">要加密的Byte[]</param>
        /// <param name="key">密钥（必须为16、24或32位）</param>
        /// <returns></returns>
        public static byte[] AesEncrypt(byte[] toEncryptArray, string key)
        {
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateEncryptor();

            // This overload has no empty check, so an empty array still yields one 16-byte block
            // of padding.
            return cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        }

        /// <summary>
        /// AES解密方法
        /// </summary>
        /// <param name="str">要解密的字符串</param>
        /// <param name="key">密钥（必须为16、24或32位）</param>
        /// <returns></returns>
        public static string AesDecrypt(string str, string key)
        {
            if (string.IsNullOrEmpty(str))
                return null;
            // The input must be Base64 of a whole number of 16-byte blocks, as the string
            // AesEncrypt produces with the same key.
            Byte[] toEncryptArray = Convert.FromBase64String(str);

            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateDecryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            // The decryptor strips the padding, and the bytes are read back as UTF-8, matching the
            // encoding AesEncrypt applied.
            return Encoding.UTF8.GetString(resultArray);
        }

        /// <summary>
        /// AES解密方法
        /// </summary>
        /// <param name="toEncryptArray">要解密的Byte[]</param>
        /// <param name="key">密钥（必须为16、24或32位）</param>
        /// <returns></returns>
        public static byte[] AesDecrypt(byte[] toEncryptArray, string key)
        {
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateDecryptor();

            return cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        }

        /// <summary>
        /// 加密算法
        /// </summary>
        public static char[] Encrypt(string content, string secretKey)
        {
            char[] charList = content.ToCharArray();
            char[] keyList = secretKey.ToCharArray();

            for (int i = 0; i < charList.Length; i++)
            {
                // Each character is XORed with the key character at its index modulo the key
                // length; with key "ab", index 3 uses 'b'. An empty key throws
                // DivideByZeroException as soon as the content is non-empty.
                charList[i] ^= keyList[i % keyList.Length];
            }

            return charList;
        }

        /// <summary>
        /// 解密算法
        /// </summary>
        public static string Decrypt(char[] data, string secretKey)
        {
            char[] keyList = secretKey.ToCharArray();

            for (int i = 0; i < data.Length; i++)
            {
                // Works in place: the caller's array is overwritten with the decoded characters
                // before the string is built from it.
                data[i] ^= keyList[i % keyList.Length];
            }

            return new string(data);
        }
    }
}
