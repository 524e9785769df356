/*
 * Hosts a fixed set of files over HTTP and sets the static paths and state a run reads, then
 * resets that state on Dispose. The constructor picks a port, starts the HttpListener, leaves
 * Serve running on a background task, and creates a temp Root that is used as the save, temp and
 * download base. Tests create it with using, so Dispose stops the listener and resets the statics
 * even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Tool.Common;
using Tool.Models;

namespace Tool.Tests
{
    /// <summary>
    /// Serves fixed files on a free loopback port, and lays a run folder with the static settings a run needs.
    /// </summary>
    internal sealed class TestSite : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Keys are paths relative to the site root without a leading slash; values are the text
        /// served for them.
        /// </summary>
        private readonly Dictionary<string, string> files;

        internal string Root { get; }
        internal string Url { get; }

        internal TestSite(Dictionary<string, string> files)
        {
            this.files = files;
            // Binding to port 0 makes the OS pick a free port, which is read and released so the
            // HttpListener can use it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // Serve is not awaited; it returns once Stop makes GetContextAsync throw.
            Task.Run(Serve);

            Root = Directory.CreateTempSubdirectory().FullName + "/";
            // SaveRoot lies inside Root, while TempRoot and DownloadRoot are Root itself, so the
            // "run" folder created below is where the write tests put their temp files.
            RunSettings.SaveRoot = Root + "save/";
            RunSettings.TempRoot = RunSettings.DownloadRoot = Root;
            AppState.TempSaveDir = "run";
            AppState.SaveDir = "site";
            Directory.CreateDirectory(Root + "run");
            AppState.HostSet.Add("127.0.0.1");
            AppState.CurrentInput = new ProcessingInput();
            ThemeSettingsHolder.LoadSettings(AppState.CurrentInput);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                // The path without its leading slash is the dictionary key; AbsolutePath excludes
                // any query string.
                var path = context.Request.Url.AbsolutePath.TrimStart('/');
                if (files.TryGetValue(path, out var text))
                {
                    var ext = Path.GetExtension(path);
                    // The content type follows the extension. No extension or .html is sent as
                    // UTF-8 HTML, and anything not listed as octet-stream.
                    context.Response.ContentType = ext == ".css" ? "text/css" : ext == ".js" ? "text/javascript" : ext == ".png" ? "image/png" : ext == "" || ext == ".html" ? "text/html; charset=utf-8" : "application/octet-stream";
                    var bytes = Encoding.UTF8.GetBytes(text);
                    context.Response.OutputStream.Write(bytes);
                }
                else { context.Response.StatusCode = 404; }
                // Closing sends the response, whether it has a body or is a 404.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Stopping the listener ends Serve. The lines after it reset the paths, hosts, input,
            // mode, flags and cache option to their defaults.
            listener.Stop();
            RunSettings.SaveRoot = RunSettings.TempRoot = RunSettings.DownloadRoot = null;
            AppState.TempSaveDir = AppState.SaveDir = null;
            AppState.HostSet.Clear();
            AppState.Hosts = new List<string>();
            AppState.CurrentInput = new ProcessingInput();
            RunSettings.Mode = ProcessType.Fa;
            RunSettings.FileListTakesPictures = false;
            RunSettings.ImagesTakeBgImgs = false;
            Gv.A23 = null;
            CacheOptions.ContinueLastRun = false;
        }
    }
}
