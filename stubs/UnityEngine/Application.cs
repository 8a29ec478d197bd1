// Stand-in for Unity's Application, Time, PlayerPrefs, Debug, Resources, Screen, SystemInfo, QualitySettings, SceneManager, WWW and AndroidJava* (no engine, no device here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static string persistentDataPath => Engine.DataPath;
		public static string dataPath => Engine.ResourcesPath;
		/// <summary>
		/// A fixed value in this stub; Unity returns the version set in the project's player
		/// settings.
		/// </summary>
		public static string version => "1.38";
		/// <summary>
		/// Always LinuxPlayer and never mobile here, whatever the host runs on; Unity reports the
		/// platform the player is actually running on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isMobilePlatform => false;
		public static void Quit() { Engine.Quit(); }
		/// <summary>
		/// Only writes the URL to Engine.Out; Unity opens it in the system's default handler, such
		/// as the browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Out.WriteLine("OpenURL: " + url); }
	}

	public static class Time
	{
		static double s_time, s_fixedTime, s_savedTime;
		static float s_dt = 0.02f, s_savedDt;
		static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();
		public static float deltaTime => s_dt;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float time => (float)s_time;
		internal static double timeAsDouble => s_time;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			// deltaTime is dt times timeScale with no upper bound here; Unity clamps it to
			// Time.maximumDeltaTime.
			s_dt = dt * timeScale;
			s_time += s_dt;
		}
		internal static void BeginFixed() { s_savedDt = s_dt; s_savedTime = s_time; s_fixedTime += fixedDeltaTime; s_dt = fixedDeltaTime; s_time = s_fixedTime; }
		internal static void EndFixed() { s_dt = s_savedDt; s_time = s_savedTime; }
		internal static void Reset() { s_time = s_fixedTime = 0; s_dt = 0.02f; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		/// <summary>
		/// Prefs live in a tab-separated text file under Engine.DataPath, read once on first use;
		/// Unity keeps them in a platform store such as the registry or a plist.
		/// </summary>
		static string FilePath => Path.Combine(Engine.DataPath, "PlayerPrefs.txt");
		internal static void Reset() { s_values = null; }

		static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unesc(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unesc(p[1]), v = Unesc(p[2]);
						if (p[0] == "i") s_values[key] = int.Parse(v, CultureInfo.InvariantCulture);
						else if (p[0] == "f") s_values[key] = float.Parse(v, CultureInfo.InvariantCulture);
						else s_values[key] = v;
					}
				return s_values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save()
		{
			var b = new StringBuilder();
			foreach (var kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Esc(kv.Key)).Append('\t').Append(Esc(v)).Append('\n');
			}
			Directory.CreateDirectory(Engine.DataPath);
			File.WriteAllText(FilePath, b.ToString());
		}
	}


	public static class Debug
	{
		public static bool isDebugBuild => false;
		static string Str(object o) => o == null ? "Null" : o is Object u && !u ? "null" : o.ToString();
		public static void Log(object message) { Engine.Out.WriteLine(Str(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Engine.Out.WriteLine("Warning: " + Str(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Engine.Out.WriteLine("Error: " + Str(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Engine.Out.WriteLine("Exception: " + e); }
		public static void LogException(Exception e, Object context) { LogException(e); }
		/// <summary>
		/// Both draw calls do nothing in this stub; Unity draws the line or ray in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0, bool depthTest = true) { }
	}

	public static class Resources
	{
		static readonly Dictionary<string, TextAsset> s_files = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);
		internal static void Reset() { s_files.Clear(); }

		static TextAsset File(string path)
		{
			if (s_files.TryGetValue(path, out TextAsset t)) return t;
			string full = Path.Combine(Engine.ResourcesPath, path), dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			var opts = new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive };
			foreach (string f in Directory.EnumerateFiles(dir, name + ".*", opts))
			{
				t = new TextAsset(System.IO.File.ReadAllBytes(f)) { name = name };
				s_files[path] = t;
				return t;
			}
			return null;
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			GameObject g = Engine.Prefab(path);
			if (g != null && type.IsAssignableFrom(typeof(GameObject))) return g;
			if (g != null && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			TextAsset t = File(path);
			return t != null && type.IsInstanceOfType(t) ? t : null;
		}
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static void UnloadAsset(Object asset) { foreach (var kv in s_files) if (kv.Value == asset) { s_files.Remove(kv.Key); break; } }
		public static void UnloadUnusedAssets() { }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		/// <summary>
		/// These are fixed values, unlike Unity. SetResolution changes width and height but not
		/// this resolution, and it ignores the fullscreen flag.
		/// </summary>
		public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
	}

	public static class SystemInfo
	{
		public static string graphicsDeviceVersion => "Stand-in (no GPU)";
		public static int graphicsMemorySize => 1024;
		public static int systemMemorySize => 4096;
	}

	public static class QualitySettings
	{
		static int s_level = 2;
		public static string[] names => new[] { "Low", "Medium", "High" };
		public static int GetQualityLevel() => s_level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { s_level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	// A real HTTP GET on a background task.
	public class WWW : IDisposable
	{
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		readonly Task m_task;
		byte[] m_bytes = new byte[0];
		public string url { get; }
		public string error { get; private set; }
		public bool isDone => m_task.IsCompleted;
		public byte[] bytes => isDone ? m_bytes : new byte[0];
		public string text => isDone ? Encoding.UTF8.GetString(m_bytes) : "";
		public WWW(string url)
		{
			this.url = url;
			m_task = Task.Run(async () =>
			{
				try
				{
					// The URL's host is dropped and the request goes to Engine.WebServer; Unity
					// fetches the URL as given.
					using (HttpResponseMessage r = await s_http.GetAsync(Engine.WebServer + new Uri(url).PathAndQuery))
					{
						m_bytes = await r.Content.ReadAsByteArrayAsync();
						if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
			});
		}
		public void Dispose() { }
	}

	// No Android device here: objects are constructible, calls return default (an empty proxy when an AndroidJavaObject is asked for).
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		static T Nothing<T>() => typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject("") : default;
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => Nothing<T>();
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => Nothing<T>();
		public T Get<T>(string fieldName) => Nothing<T>();
		public T GetStatic<T>(string fieldName) => Nothing<T>();
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
		public string name;
	}
	public static class SceneManager
	{
		static Scene s_active = new Scene { buildIndex = 0, name = "Main" };
		public static Scene GetActiveScene() => s_active;
		// the load happens at the end of the frame: the host's SceneLoader rebuilds the scene
		public static void LoadScene(int index) { Engine.RequestScene(index); }
		/// <summary>
		/// Any name other than the active scene's loads build index 0 here; Unity loads the scene
		/// with that name from the build list.
		/// </summary>
		public static void LoadScene(string name) { Engine.RequestScene(name == s_active.name ? s_active.buildIndex : 0); }
	}
}
