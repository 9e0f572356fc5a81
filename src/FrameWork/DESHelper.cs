/*
 * Hex digests of text with MD5 and SHA1, and AES encryption of text to Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 摘要与加密
    /// </summary>
    public class DESHelper
    {
        public static string ComputeMD5Hash(string str)
        {
            return ComputeMD5Hash(str, "utf-8");
        }

        /// <summary>
        /// MD5，大写十六进制
        /// </summary>
        public static string ComputeMD5Hash(string str, string encoding)
        {
            using (MD5 md5 = MD5.Create())
            {
                // The hyphens BitConverter inserts are removed, leaving 32 uppercase hex
                // characters; an unknown encoding name throws.
                return BitConverter.ToString(md5.ComputeHash(Encoding.GetEncoding(encoding).GetBytes(str))).Replace("-", "");
            }
        }

        /// <summary>
        /// AES(ECB, PKCS7) 加密，输出 Base64
        /// </summary>
        public static string AESEncrypt(string plain, string key)
        {
            // The key's UTF-8 bytes must number 16, 24 or 32, or setting Key throws; ECB takes no
            // IV, so the same key and text always give the same output.
            using (RijndaelManaged aes = new RijndaelManaged { Key = Encoding.UTF8.GetBytes(key), Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
            {
                byte[] data = Encoding.UTF8.GetBytes(plain);
                // PKCS7 always pads: 1 byte of text becomes 16 bytes (24 Base64 characters), and
                // 16 bytes become 32 (44 characters).
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// SHA1，小写十六进制
        /// </summary>
        public static string SHA1_Hash(string str)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                // Result is 40 lowercase hex characters.
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(str))).Replace("-", "").ToLower();
            }
        }
    }
}
