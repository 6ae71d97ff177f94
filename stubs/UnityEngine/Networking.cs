// Stand-in of the Unity engine: WWW, WWWForm and UnityWebRequest doing real HTTP (HttpClient) on a
// background task, and reading local paths; AssetBundle reading the bundle files the studio's
// stand-in server hands out. Every http(s) address goes to StandIn.Settings.StudioServer (scheme
// and host replaced, path kept); with no server set, requests fail as offline ones do. Scenes,
// SceneManager and the ad service (UnityEngine.Advertisements) are here too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.StandIn
{
    static class Web
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        public const string Offline = "Cannot resolve destination host";

        public class Result
        {
            public byte[] data;
            public string error;
        }

        /// <summary>Starts a request on a background task; a local path is read from disk.</summary>
        public static Task<Result> Fetch(string url, Dictionary<string, string> form)
        {
            Task<Result> task = Task.Run(() => Run(url, form));
            Engine.Track(task);
            return task;
        }

        static async Task<Result> Run(string url, Dictionary<string, string> form)
        {
            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    string path = url.Replace("file://", "");
                    return File.Exists(path) ? new Result { data = File.ReadAllBytes(path) } : new Result { error = "Couldn't open file " + path };
                }
                if (Settings.StudioServer == "") return new Result { error = Offline };
                string target = Settings.StudioServer + new Uri(url).PathAndQuery;
                HttpResponseMessage response = form == null
                    ? await client.GetAsync(target)
                    : await client.PostAsync(target, new FormUrlEncodedContent(form));
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                return response.IsSuccessStatusCode
                    ? new Result { data = body }
                    : new Result { data = body, error = $"{(int)response.StatusCode} {response.ReasonPhrase}" };
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is IOException)
            {
                return new Result { error = Offline };
            }
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) => fields[fieldName] = value;
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        Task<Web.Result> task;

        public WWW(string url) { task = Web.Fetch(url, null); }
        public WWW(string url, WWWForm form) { task = Web.Fetch(url, form.fields); }

        Task<Web.Result> Reply => task ?? throw new ObjectDisposedException(nameof(WWW));
        public bool isDone => Reply.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? task.Result.error : null;
        public byte[] bytes => isDone ? task.Result.data ?? new byte[0] : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>Lets go of the reply; reading the request afterwards throws.</summary>
        public void Dispose() => task = null;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal Func<byte[]> source = () => null;
        public byte[] data => source();
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        Task<Web.Result> task;
        bool disposed;

        UnityWebRequest(string url)
        {
            this.url = url;
            downloadHandler.source = () => isDone && task.Result.error == null ? task.Result.data : null;
        }

        Task<Web.Result> Reply => disposed ? throw new ObjectDisposedException(nameof(UnityWebRequest)) : task;
        /// <summary>Lets go of the reply; reading the request afterwards throws.</summary>
        public void Dispose() { disposed = true; task = null; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public AsyncOperation Send()
        {
            var op = new AsyncOperation();
            task = Web.Fetch(url, null);
            task.ContinueWith(t => { op.progressValue = 1f; op.done = true; });
            return op;
        }

        public bool isDone => Reply != null && task.IsCompleted;
        public string error => isDone ? task.Result.error : null;
        public float downloadProgress => isDone ? 1f : 0f;
    }
}

namespace UnityEngine
{
    /// <summary>
    /// A bundle file of the stand-in server: a first line "StandInAssetBundle", then one asset name a
    /// line. Each asset loads as a blank placeholder object named after it.
    /// </summary>
    public class AssetBundle : Object
    {
        public const string Magic = "StandInAssetBundle";
        readonly HashSet<string> assetNames;

        AssetBundle(string name, IEnumerable<string> assets) { this.name = name; assetNames = new HashSet<string>(assets); }

        public static AssetBundle LoadFromFile(string path)
        {
            string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            if (lines.Length == 0 || lines[0].Trim() != Magic)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle(Path.GetFileName(path), lines.Skip(1).Select(l => l.Trim()).Where(l => l != ""));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) =>
            new AssetBundleCreateRequest { assetBundle = LoadFromFile(path), done = true, progressValue = 1f };

        public Object LoadAsset(string name)
        {
            if (destroyed || !assetNames.Contains(name)) return null;
            return Engine.BuildAsset(() => new GameObject(name));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object =>
            new AssetBundleRequest { asset = LoadAsset(name) as T, done = true, progressValue = 1f };

        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestSceneAsync(sceneName);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>Stand-in of the ad service: StandIn.Settings says whether an ad is ready and how it ends; it closes on the next frame.</summary>
    public static class Advertisement
    {
        public static bool IsReady(string placementId) => Settings.AdReady;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine($"Ad shown: {placementId} ({Settings.AdResult})");
            ShowResult result = Settings.AdResult;
            Engine.Tap(() => showOptions?.resultCallback?.Invoke(result));
        }
    }
}
