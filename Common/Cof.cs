/*
 * Exposes the single shared Random.Shared generator, usable from several threads at once.
 */
using System;

namespace Tool.Common
{
    /// <summary>
    /// 随机数
    /// </summary>
    internal class Cof
    {
        internal static readonly Random Rd = Random.Shared;
    }
}
