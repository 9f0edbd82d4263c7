/*
 * Runs ObvaNex end to end on the stub engine: each test creates an ObvaNexBehaviour through Start,
 * pumps frames with Engine.Run and checks Core, the config cache and the obscured prefs.
 * ConfigServer answers HTTP on loopback with the files a test puts in it. NewStart clears both
 * singletons but keeps the prefs, so a second Start acts as a relaunch on the same device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

namespace ObvaNex.Tests
{
	/// <summary>
	/// Each test is a new start of the player: the engine, Core and PlayerPrefs are process-wide, so
	/// the tests of this one class run one at a time.
	/// </summary>
	public class ObvaNexTests
	{
		const string ConfigJson = "{\"version\":2,\"keys\":{\"greeting\":\"hello\",\"lives\":\"3\",\"speed\":\"1.5\"}}";
		static readonly string s_configFolder = Path.Combine(Path.GetTempPath(), "obvanex-tests");

		int m_loaded;

		public class Hero
		{
			public string name;
			public int level;
			[JsonIgnore] public string password;
		}

		public ObvaNexTests()
		{
			// On Linux the ApplicationData folder follows this variable, so the prefs file lands
			// under the temp folder.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", s_configFolder);
			PlayerPrefs.DeleteAll();
			TryCatchObscuredPrefs.lockToDevice = AntiCheat.ObscuredPrefs.DeviceLockLevel.None;
			TryCatchObscuredPrefs.emergencyMode = false;
			NewStart();
		}

		void NewStart()
		{
			Engine.Quit();
			// Field names must match the private statics; clearing them keeps the next Start from
			// reusing the previous behaviour and Core.
			typeof(ObvaNexBehaviour).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(Core).GetField("s_core", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			m_loaded = 0;
		}

		void Start(string serverUrl, bool differentPlatforms = false)
		{
			var behaviour = new GameObject("ObvaNex").AddComponent<ObvaNexBehaviour>();
			behaviour.serverUrl = serverUrl;
			behaviour.differentPlatforms = differentPlatforms;
			behaviour.cacheHoursInterval = 24;
			Core.Instance.onCfgLoadCompete += () => m_loaded++;
			// The loop sleeps before each step, so this runs about one frame: the component's
			// Awake and first Update.
			Engine.Run(0.01);
		}

		[Fact]
		public void StartLoadsRemoteConfigFromPlatformFolder()
		{
			using (var server = new ConfigServer()) {
				// The file exists only under the platform folder, so the load succeeds only when
				// differentPlatforms adds it to the path.
				server.files["/" + Application.platform + "/Config.json"] = ConfigJson;
				Start(server.url, true);
				Engine.Run(5, () => m_loaded > 0);

				Assert.Equal(1, m_loaded);
				Assert.True(Core.Instance.IsCfgLoaded);
				Assert.Equal("hello", Core.Instance.GetCfgStr("greeting", "none"));
				Assert.Equal(3, Core.Instance.GetCfgInt("lives", 0));
				Assert.Equal(1.5f, Core.Instance.GetCfgFloat("speed", 0f));
				Assert.Equal("none", Core.Instance.GetCfgStr("missing", "none"));
				Assert.Equal(7, Core.Instance.GetCfgInt("missing", 7));

				// A second copy would throw in its Update if it did not destroy itself.
				Start("http://127.0.0.1:1");
				Engine.Run(0.1);
				// Url and the count unchanged show the first Core and its single load outlive the
				// unreachable second start.
				Assert.Equal(server.url, Core.Instance.Url);
				Assert.Equal(1, m_loaded);
			}
		}

		[Fact]
		public void OfflineStartServesCachedConfig()
		{
			string url;
			using (var server = new ConfigServer()) {
				server.files["/Config.json"] = ConfigJson;
				url = server.url;
				Start(url);
				Engine.Run(5, () => m_loaded > 0);
			}

			// The server is gone, so the config can only come from the cache the first launch left
			// in the prefs.
			NewStart();
			Start(url);
			Engine.Run(5, () => m_loaded > 0);

			Assert.Equal(1, m_loaded);
			Assert.True(Core.Instance.IsCfgLoaded);
			Assert.Equal("hello", Core.Instance.GetCfgStr("greeting", "none"));
		}

		[Fact]
		public void SaveAndLoadKeepObjectsObscured()
		{
			Core.Instance.Save("hero", new Hero { name = "Sir Tinsel", level = 12, password = "swordfish" });

			var hero = Core.Instance.Load<Hero>("hero");
			Assert.Equal("Sir Tinsel", hero.name);
			Assert.Equal(12, hero.level);
			Assert.Null(hero.password);

			// The prefs name is encoded, and the file on disk holds neither the key nor the value
			// as text.
			Assert.False(PlayerPrefs.HasKey("hero"));
			string stored = string.Concat(Directory.GetFiles(s_configFolder, "*", SearchOption.AllDirectories).Select(File.ReadAllText));
			Assert.DoesNotContain("hero", stored);
			Assert.DoesNotContain("Sir Tinsel", stored);

			// A missing key and a stored value that does not parse both load as null.
			Assert.Null(Core.Instance.Load<Hero>("villain"));
			TryCatchObscuredPrefs.SetStringAndSave("villain", "{not json");
			Assert.Null(Core.Instance.Load<Hero>("villain"));
		}

		[Fact]
		public void ConnectionCheckAnswersOnceWhetherServerAnswersOrTimesOut()
		{
			var answers = new List<bool>();
			using (var server = new ConfigServer()) {
				Start(server.url);
				ConnectionUtils.IsInternetAccessAvailable(answers.Add);
				Engine.Run(2.5);
			}
			Assert.Equal(new[] { true }, answers);

			answers.Clear();
			// This listener accepts connections but never replies, so the check can end only by
			// its one-second timeout; stopping it later must not bring a second answer.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			NewStart();
			Start("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
			ConnectionUtils.IsInternetAccessAvailable(answers.Add, 1f);
			Engine.Run(1.5);
			silent.Stop();
			Engine.Run(0.5);
			Assert.Equal(new[] { false }, answers);
		}

		[Fact]
		public void ObscuredPrefsHonourDeviceLockAndCryptoKey()
		{
			TryCatchObscuredPrefs.SetStringAndSave("unlocked", "value");
			TryCatchObscuredPrefs.lockToDevice = AntiCheat.ObscuredPrefs.DeviceLockLevel.Soft;
			Assert.Equal("value", TryCatchObscuredPrefs.GetString("unlocked"));
			// The unlocked value carries an empty device id, which Soft accepts and Strict
			// rejects, so the default comes back until emergencyMode.
			TryCatchObscuredPrefs.lockToDevice = AntiCheat.ObscuredPrefs.DeviceLockLevel.Strict;
			Assert.Equal("", TryCatchObscuredPrefs.GetString("unlocked"));
			TryCatchObscuredPrefs.emergencyMode = true;
			Assert.Equal("value", TryCatchObscuredPrefs.GetString("unlocked"));

			TryCatchObscuredPrefs.SetIntAndSave("coins", 5);
			// Key names are encoded with the crypto key, so after a change coins is not found and
			// the default -1 returns.
			TryCatchObscuredPrefs.SetNewCryptoKey("another key");
			Assert.Equal(-1, TryCatchObscuredPrefs.GetInt("coins", -1));
		}

		/// <summary>
		/// The config server: serves files on 127.0.0.1, on a free port.
		/// </summary>
		sealed class ConfigServer : IDisposable
		{
			public readonly Dictionary<string, string> files = new Dictionary<string, string> { { "/ping.txt", "pong" } };
			public readonly string url;
			readonly HttpListener m_listener = new HttpListener();

			public ConfigServer()
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				m_listener.Prefixes.Add(url + "/");
				m_listener.Start();
				Serve();
			}

			/// <summary>
			/// Unknown paths get 404 with an empty body; the loop ends when Dispose closes the
			/// listener and the pending wait throws.
			/// </summary>
			async void Serve()
			{
				try {
					while (true) {
						var context = await m_listener.GetContextAsync();
						string body;
						context.Response.StatusCode = files.TryGetValue(context.Request.Url.AbsolutePath, out body) ? 200 : 404;
						byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
						context.Response.OutputStream.Write(bytes, 0, bytes.Length);
						context.Response.Close();
					}
				}
				catch (Exception) {
					// The listener was closed.
				}
			}

			public void Dispose()
			{
				m_listener.Close();
			}
		}
	}
}
