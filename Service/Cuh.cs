using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DwrUtility;
using DwrUtility.TaskExt;
using Tool.Common;
using Tool.Models;

namespace Tool.Service
{
    /// <summary>
    /// 下载对象
    /// </summary>
    internal class Cuh
    {
        internal static void A(IEnumerable<ResultItem> items, Dym dym, Action<D22> report, Tem type)
        {
            var all = items.ToList();
            var list = all.Where(p => p.TempFileName == null || !File.Exists(E.D5 + p.TempFilePath + p.TempFileName)).ToList();
            // 已下载但还没有保存位置的 (由页面行转来的文件) 只设置位置
            all.Except(list).Where(p => p.FilePath == null).ToList().ForEach(p => Mes.SetSavePlace(p, type));
            var name = Obe.ToTypeName(type);
            list.RunTaskLimited(8, (id, item) => Download(item, dym, type), new TaskMessage<ResultItem>
            {
                Processed = (id, item, s, t) => Obe.Msg(report, $"{name}: {s}/{list.Count} {item.ObjectUrl}")
            });
        }

        private static void Download(ResultItem item, Dym dym, Tem type)
        {
            try
            {
                using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(dym.Timeout)))
                using (var response = Hsv.Client.GetAsync(item.ObjectUrl, cancel.Token).GetAwaiter().GetResult())
                {
                    item.HttpStatusCode = (int)response.StatusCode;
                    response.EnsureSuccessStatusCode();
                    item.ResUrl = response.RequestMessage?.RequestUri?.ToString();
                    item.ContentType = response.Content.Headers.ContentType?.MediaType;
                    if (item.Guid == Guid.Empty) { item.Guid = Guid.NewGuid(); }
                    Mes.SetSavePlace(item, type);
                    item.TempFilePath = $"{AppState.TempSaveDir}/{type.ToString().ToLower()}/";
                    item.TempFileName = item.Guid.ToString("N") + item.FileExtensionName;
                    var path = E.D5 + item.TempFilePath + item.TempFileName;
                    path.CreateDirByFilePath();
                    File.WriteAllBytes(path, response.Content.ReadAsByteArrayAsync(cancel.Token).GetAwaiter().GetResult());
                }
            }
            catch (Exception ex)
            {
                item.FilePath = null;
                item.FileName = null;
                Logger.Log(item.ObjectUrl, ex);
            }
        }
    }
}
