/*
 * Holds one HttpClient for every download and reads a URL as text, logging the error and returning
 * null on any failure instead of throwing.
 */
using System;
using System.Net.Http;
using Tool.Common;

namespace Tool.Service
{
    internal class HttpReader
    {
        /// <summary>
        /// 共用的 HttpClient
        /// </summary>
        internal static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// 读取地址的文本
        /// </summary>
        internal static string GetText(string url)
        {
            try
            {
                // Blocks the caller until the whole body is read.
                return Client.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logger.Log(url, ex);
                return null;
            }
        }
    }
}
