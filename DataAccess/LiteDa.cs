/*
 * Base for small LiteDB stores kept in the current run's temp folder; subclasses choose only the
 * file name. Each operation opens the database, works on the collection named after T, and
 * disposes it, all inside one process-wide lock.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiteDB;
using Tool.Common;

namespace Tool.DataAccess
{
    /// <summary>
    /// 本次采集缓存目录中的 LiteDB 文件
    /// </summary>
    internal abstract class LiteDa
    {
        /// <summary>
        /// Static in the base class, so one lock covers every subclass and only one database file
        /// is open at a time.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// 保存路径可以是空字符串, 链接原文不去空白
        /// </summary>
        private static readonly BsonMapper Mapper = new BsonMapper { EmptyStringToNull = false, TrimWhitespace = false };

        protected abstract string FileName { get; }

        private LiteDatabase Open()
        {
            var dir = RunSettings.TempRoot + AppState.TempSaveDir;
            Directory.CreateDirectory(dir);
            // Creating the folder first lets the first call in a run make the file from scratch.
            return new LiteDatabase(Path.Combine(dir, FileName), Mapper);
        }

        internal List<T> GetList<T>()
        {
            lock (Lock)
            {
                // The collection name is the type's short name, so types with the same name in
                // different namespaces share one collection.
                using (var db = Open()) { return db.GetCollection<T>(typeof(T).Name).FindAll().ToList(); }
            }
        }

        internal void InsertBulk<T>(List<T> list)
        {
            // An empty list returns early without opening the database.
            if (list.Count == 0) { return; }
            lock (Lock)
            {
                using (var db = Open()) { db.GetCollection<T>(typeof(T).Name).InsertBulk(list); }
            }
        }

        internal void Updates<T>(List<T> list)
        {
            lock (Lock)
            {
                using (var db = Open()) { db.GetCollection<T>(typeof(T).Name).Update(list); }
            }
        }
    }
}
