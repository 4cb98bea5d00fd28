// Stand-in for the Unity engine's platform services: Time, Debug, PlayerPrefs (kept in a JSON file
// whose folder PlayerPrefs.folder or the PLAYER_PREFS_DIR setting moves), JsonUtility (handed on to
// Newtonsoft.Json), Application (OpenURL prints the address: there is no browser here), Social
// (there is no leaderboard service: it prints the request) and UnityWebRequest (a real GET through
// HttpClient).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.frameLength;
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();

            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static string prefsFolder = Environment.GetEnvironmentVariable("PLAYER_PREFS_DIR") ??
                                             Path.Combine(Environment.GetFolderPath(
                                                 Environment.SpecialFolder.LocalApplicationData), "PlayerPrefs");

        private static Store store;

        /// <summary>
        /// The folder that holds the prefs file; setting it reads the prefs kept there.
        /// </summary>
        public static string folder
        {
            get => prefsFolder;
            set
            {
                prefsFolder = value;
                store = null;
            }
        }

        private static string FilePath => Path.Combine(prefsFolder, "playerprefs.json");

        private static Store Data => store ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath))
            : new Store();

        private static void Save()
        {
            Directory.CreateDirectory(prefsFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }

        public static int GetInt(string key) => Data.ints.TryGetValue(key, out var value) ? value : 0;

        public static string GetString(string key) => Data.strings.TryGetValue(key, out var value) ? value : "";

        public static void SetInt(string key, int value)
        {
            Data.ints[key] = value;
            // Each Set writes the whole file at once, whereas Unity keeps changes in memory until
            // PlayerPrefs.Save is called or the application quits.
            Save();
        }

        public static void SetString(string key, string value)
        {
            Data.strings[key] = value;
            Save();
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        public static string ToJson(object obj, bool prettyPrint = false) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None);
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>
        /// ReachableViaCarrierDataNetwork is never reported, though Unity can report it. Any
        /// network interface that is up counts as reachable.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkInterface.GetIsNetworkAvailable()
            ? NetworkReachability.ReachableViaLocalAreaNetwork
            : NetworkReachability.NotReachable;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Social
    {
        public static void ShowLeaderboardUI() => Console.WriteLine("Leaderboard: shown");
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        /// <summary>
        /// Requests give up after ten seconds, whereas Unity's UnityWebRequest waits without limit
        /// unless its timeout field is set.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string url;

        public string error;

        public DownloadHandler downloadHandler = new DownloadHandler();

        internal Task task;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Fetch();
            return new UnityWebRequestAsyncOperation { request = this };
        }

        private async Task Fetch()
        {
            try
            {
                using var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                else
                    error = $"HTTP/1.1 {(int) response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception exception)
            {
                error = exception.Message;
            }
        }
    }

    public class DownloadHandler
    {
        public byte[] data;

        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;

        /// <summary>
        /// Game time stands still while the request is under way, so it ends within one frame.
        /// </summary>
        public override bool isDone
        {
            get
            {
                request.task.Wait();
                return true;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Nothing of it is called; FreeCoinItem names the namespace.
    /// </summary>
    public static class SceneManager
    {
    }
}
