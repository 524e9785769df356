/*
 * Provides string hashing and symmetric encryption that return hex text. Md5Encrypt yields
 * lowercase hex. Encrypt and Decrypt are a matched DES pair: Encrypt outputs uppercase hex and
 * Decrypt parses that hex back, and both derive key and IV from the same first 8 characters of
 * sKey.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Tool.Common
{
    /// <summary>
    /// 加密
    /// </summary>
    class EncryptionHelper
    {
        /// <summary>
        /// md5
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        internal static string Md5Encrypt(string str)
        {
            // Blank input gives null rather than a hash.
            if (string.IsNullOrWhiteSpace(str)) return null;

            var md5 = MD5.Create();

            var bytes = Encoding.UTF8.GetBytes(str);

            var result = md5.ComputeHash(bytes);

            var sb = new StringBuilder();
            foreach (var item in result)
            {
                // "x2" renders each of the 16 hash bytes as two lowercase hex digits, giving 32
                // characters.
                sb.Append(item.ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// DES
        /// </summary>
        /// <param name="text"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        internal static string Encrypt(string text, string sKey)
        {
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            // Encoding.Default is used here and in Decrypt, so both sides must run with the same
            // default encoding for text to round-trip.
            byte[] inputByteArray = Encoding.Default.GetBytes(text);

            // sKey needs at least 8 characters or Substring throws; only those first 8 ASCII bytes
            // form the key, and the same bytes serve as the IV.
            byte[] keys = Encoding.ASCII.GetBytes(sKey.Substring(0, 8));
            DES.Key = keys;
            DES.IV = keys;

            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, DES.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock writes the padded last block; without it the output would be cut
            // short.
            cs.FlushFinalBlock();

            StringBuilder ret = new StringBuilder();
            foreach (byte b in ms.ToArray())
            {
                ret.AppendFormat("{0:X2}", b);
            }

            return ret.ToString();
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="text"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        internal static string Decrypt(string text, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // Expects the even-length hex from Encrypt: each pair of characters becomes one byte,
            // so "3F" becomes 63, and an odd trailing character is ignored.
            int len = text.Length / 2;
            byte[] inputByteArray = new byte[len];

            for (int x = 0; x < len; x++)
            {
                int i = Convert.ToInt32(text.Substring(x * 2, 2), 16);
                inputByteArray[x] = (byte)i;
            }

            byte[] keys = Encoding.ASCII.GetBytes(sKey.Substring(0, 8));
            des.Key = keys;
            des.IV = keys;

            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // The final block strips padding, and input that does not match the key can throw
            // here.
            cs.FlushFinalBlock();

            return Encoding.Default.GetString(ms.ToArray());

        }
    }
}
