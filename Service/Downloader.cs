/*
 * Downloads a batch of items of one kind into the run's temp folder, up to eight at once, skipping
 * items whose temp file already exists. Each download records status, content type and save place
 * on the item and writes the body to TempRoot/<TempSaveDir>/<kind>/<guid><extension>. Failures are
 * logged and clear the item's save path instead of throwing, so callers check FilePath afterwards.
 */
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
    internal class Downloader
    {
        internal static void Download(IEnumerable<ResultItem> items, DownloadOptions downloadOptions, Action<ProgressMessage> report, ObjectType type)
        {
            var all = items.ToList();
            // An item counts as downloaded only when it has a temp name and that file exists.
            var list = all.Where(p => p.TempFileName == null || !File.Exists(RunSettings.TempRoot + p.TempFilePath + p.TempFileName)).ToList();
            // 已下载但还没有保存位置的 (由页面行转来的文件) 只设置位置
            all.Except(list).Where(p => p.FilePath == null).ToList().ForEach(p => SavePaths.SetSavePlace(p, type));
            var name = Obe.ToTypeName(type);
            // Progress shows how many are done, not the item's index, out of the items actually
            // downloaded.
            list.RunTaskLimited(8, (id, item) => DownloadOne(item, downloadOptions, type), new TaskMessage<ResultItem>
            {
                Processed = (id, item, s, t) => Obe.Report(report, $"{name}: {s}/{list.Count} {item.ObjectUrl}")
            });
        }

        private static void DownloadOne(ResultItem item, DownloadOptions downloadOptions, ObjectType type)
        {
            try
            {
                // One token bounds both the request and the body read to Timeout seconds; expiry
                // throws into the catch.
                using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(downloadOptions.Timeout)))
                using (var response = HttpReader.Client.GetAsync(item.ObjectUrl, cancel.Token).GetAwaiter().GetResult())
                {
                    // Set before EnsureSuccessStatusCode, so a 404 stays on the item although the
                    // download then fails.
                    item.HttpStatusCode = (int)response.StatusCode;
                    response.EnsureSuccessStatusCode();
                    item.ResUrl = response.RequestMessage?.RequestUri?.ToString();
                    item.ContentType = response.Content.Headers.ContentType?.MediaType;
                    if (item.Guid == Guid.Empty) { item.Guid = Guid.NewGuid(); }
                    SavePaths.SetSavePlace(item, type);
                    item.TempFilePath = $"{AppState.TempSaveDir}/{type.ToString().ToLower()}/";
                    item.TempFileName = item.Guid.ToString("N") + item.FileExtensionName;
                    var path = RunSettings.TempRoot + item.TempFilePath + item.TempFileName;
                    path.CreateDirByFilePath();
                    File.WriteAllBytes(path, response.Content.ReadAsByteArrayAsync(cancel.Token).GetAwaiter().GetResult());
                }
            }
            catch (Exception ex)
            {
                // Clears any save place already set, so a failed item reads as not saved.
                item.FilePath = null;
                item.FileName = null;
                Logger.Log(item.ObjectUrl, ex);
            }
        }
    }
}
