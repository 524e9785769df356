/*
 * Base for D6, D9, D11, D13 and the other downloaded result types; stored in LiteDB under the
 * integer _id, with Guid as its own identifier and HTTP status, content type and file fields next
 * to the ISavedObject members.
 */
using System;
using LiteDB;

namespace Tool.Models
{
    /// <summary>
    /// 下载对象
    /// </summary>
    internal class ResultItem : ISavedObject
    {
        [BsonId]
        public int _id { get; set; }
        public Guid Guid { get; set; }
        public string ObjectUrl { get; set; }
        public string ResUrl { get; set; }
        public string ContentType { get; set; }
        public int HttpStatusCode { get; set; }
        public string FileExtensionName { get; set; }
        public int FileCustomType { get; set; }
        public string TempFilePath { get; set; }
        public string TempFileName { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
    }
}
