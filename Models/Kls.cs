/*
 * Guid-keyed pair of strings A and B, which PageParser reads after sorting a list by Id.
 */
using System;

namespace Tool.Models
{
    /// <summary>
    /// 授权密钥
    /// </summary>
    internal class Kls
    {
        public Guid Id { get; set; }
        public string A { get; set; }
        public string B { get; set; }
    }
}
