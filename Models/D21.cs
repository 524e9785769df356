/*
 * Records a parsed page's Guid in LiteDB under an integer _id key.
 */
using System;
using LiteDB;

namespace Tool.Models
{
    /// <summary>
    /// 已解析页面
    /// </summary>
    internal class D21
    {
        [BsonId]
        public int _id { get; set; }
        public Guid PageGuid { get; set; }
    }
}
