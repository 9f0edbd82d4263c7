// A plain stand-in for the Unity engine, which can't be had here: only the members that ObvaNex
// and its example call, and Engine, the frame loop that does the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

	public static class Application
	{
		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
					return RuntimePlatform.WindowsPlayer;
				return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}
	}

	public class Object
	{
		public static void Destroy(Object obj)
		{
			var gameObject = obj as GameObject;
			if (gameObject != null)
				gameObject.destroyed = true;
		}

		// There is one scene and it is never unloaded.
		public static void DontDestroyOnLoad(Object target) { }
	}

	public class GameObject : Object
	{
		internal bool destroyed;

		public GameObject(string name) { }

		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			var component = new T { gameObject = this };
			Engine.s_toAwake.Add(component);
			return component;
		}
	}

	public class MonoBehaviour : Object
	{
		public GameObject gameObject { get; internal set; }

		public void StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Engine.Coroutine { owner = this, routine = routine };
			Engine.s_coroutines.Add(coroutine);
			coroutine.Resume();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.s_coroutines.RemoveAll(c => c.routine == routine);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// A coroutine that yields it waits while keepWaiting is true.
	/// </summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	/// <summary>
	/// A real HTTP GET of url.
	/// </summary>
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false });
		readonly Task<string> m_request;

		public WWW(string url) { m_request = Get(url); }

		static async Task<string> Get(string url)
		{
			using (var response = await s_client.GetAsync(url))
			{
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsStringAsync();
			}
		}

		public bool isDone { get { return m_request.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string text { get { return m_request.Status == TaskStatus.RanToCompletion ? m_request.Result : ""; } }

		public string error
		{
			get
			{
				if (!isDone || m_request.Status == TaskStatus.RanToCompletion)
					return null;
				return m_request.IsFaulted ? m_request.Exception.GetBaseException().Message : "request cancelled";
			}
		}
	}

	/// <summary>
	/// Kept in a file under the user's config folder, one for each program, as on a device.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_prefs;

		static string FilePath
		{
			get
			{
				string program = Assembly.GetEntryAssembly()?.GetName().Name ?? "Player";
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", program, "prefs.json");
			}
		}

		static Dictionary<string, string> Prefs
		{
			get
			{
				if (s_prefs == null)
					s_prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return s_prefs;
			}
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

		public static string GetString(string key)
		{
			string value;
			return Prefs.TryGetValue(key, out value) ? value : "";
		}

		public static void SetString(string key, string value) { Prefs[key] = value; }
		public static void DeleteAll() { Prefs.Clear(); }

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
	}

	/// <summary>
	/// The engine's part: each Step is one frame.
	/// </summary>
	public static class Engine
	{
		internal class Coroutine
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			object m_waitFor;
			float m_resumeAt;

			public bool Waiting
			{
				get
				{
					if (m_waitFor is WaitForSeconds)
						return Time.time < m_resumeAt;
					var inner = m_waitFor as IEnumerator;
					return inner != null && inner.MoveNext();
				}
			}

			public void Resume()
			{
				if (!routine.MoveNext()) {
					s_coroutines.Remove(this);
					return;
				}
				m_waitFor = routine.Current;
				var wait = m_waitFor as WaitForSeconds;
				if (wait != null)
					m_resumeAt = Time.time + wait.seconds;
			}
		}

		internal static readonly List<MonoBehaviour> s_toAwake = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<MonoBehaviour> s_components = new List<MonoBehaviour>();

		/// <summary>
		/// Advances the clocks, wakes the components added since the last step, updates the live
		/// ones, then resumes the coroutines whose wait is over.
		/// </summary>
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.realtimeSinceStartup += deltaTime;

			var awaking = s_toAwake.ToArray();
			s_toAwake.Clear();
			foreach (var component in awaking) {
				s_components.Add(component);
				Call(component, "Awake");
			}

			s_components.RemoveAll(c => c.gameObject.destroyed);
			s_coroutines.RemoveAll(c => c.owner.gameObject.destroyed);
			foreach (var component in s_components.ToArray())
				Call(component, "Update");

			foreach (var coroutine in s_coroutines.ToArray()) {
				if (s_coroutines.Contains(coroutine) && !coroutine.Waiting)
					coroutine.Resume();
			}
		}

		/// <summary>
		/// Runs frames, each stepped by the real time elapsed since the one before, for the given
		/// seconds or until done returns true.
		/// </summary>
		public static void Run(double seconds, Func<bool> done = null)
		{
			var clock = Stopwatch.StartNew();
			double last = 0;
			while (clock.Elapsed.TotalSeconds < seconds && (done == null || !done())) {
				Thread.Sleep(10);
				double now = clock.Elapsed.TotalSeconds;
				Step((float)(now - last));
				last = now;
			}
		}

		/// <summary>
		/// Ends the player: OnApplicationQuit on every component, then nothing runs any more.
		/// </summary>
		public static void Quit()
		{
			foreach (var component in s_components)
				Call(component, "OnApplicationQuit");
			s_components.Clear();
			s_coroutines.Clear();
			s_toAwake.Clear();
		}

		static void Call(MonoBehaviour component, string message)
		{
			var method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				method.Invoke(component, null);
		}
	}
}
