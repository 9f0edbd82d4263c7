/*
 * Core is a lazily created singleton. It keeps the server, app and user settings given to Init,
 * starts an ObjectLoader for a Config object, and serves that object's string keys through typed
 * getters with fallbacks. When loading completes, it sets IsCfgLoaded, calls onCfgLoadCompete and,
 * in debug mode, logs each key. Save and Load send objects through TryCatchObscuredPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ObvaNex
{
	class Config
	{
		public int version;
		public bool enableAnalitics;
		public Dictionary<string, string> keys;
	}

	public class Core
	{
		public static readonly System.TimeSpan DayInterval = new System.TimeSpan(24, 00, 00);

		private static Core s_core;

		public static Core Instance
		{
			get
			{
				// Created on first access and reused afterwards, so every caller shares one Core.
				if (s_core == null)
					s_core = new Core ();

				return s_core;
			}
		}

		public System.Action onCfgLoadCompete;

        public bool IsCfgLoaded
        {
            get; private set;
        }

		string m_appName;
		string m_userData;

		public string PlatformStr
		{
			get {
				return Application.platform.ToString ();
			}
		}

		string m_serverUrl;

		public string Url
		{
			get { return m_serverUrl; }
		}

		public bool DebugMode
		{
			get;
			set;
		}

		public bool DifferentPlatforms
		{
			get;
			set;
		}

		ObvaNex.Web.ObjectLoader<Config> m_config;

		public void Init(string serverUrl, string appName, string userData, System.TimeSpan cacheInterval) {
			m_appName = appName;
			m_userData = userData;
			m_serverUrl = serverUrl;
			
			Debug("Load config form "+serverUrl);
			// The loader is given the name "Config" and the cache interval passed in by the
			// caller.
			m_config = new ObvaNex.Web.ObjectLoader<Config>("Config", cacheInterval);
			m_config.Load();
			m_config.LoadedEvent = OnConfigLoaded;
		}

		public string GetCfgStr(string name, string defaultVal) {
			Config cfg = m_config.Get();
			// Falls back to defaultVal only when the key is absent; a key that is present is
			// returned even if its value is empty.
			if(cfg.keys.ContainsKey(name))
				return cfg.keys[name];
			else
				return defaultVal;
		}
		
		public int GetCfgInt(string name, int defaultVal) {
			Config cfg = m_config.Get();
			// A value that is present but not numeric makes int.Parse throw rather than return
			// defaultVal.
			if(cfg.keys.ContainsKey(name))
				return int.Parse(cfg.keys[name]);
			else
				return defaultVal;
		}
		
		public float GetCfgFloat(string name, float defaultVal) {
			Config cfg = m_config.Get();
			if(cfg.keys.ContainsKey(name))
				return float.Parse(cfg.keys[name]);
			else
				return defaultVal;
		}

		#region data
		public void Save(string key, object obj) {
			TryCatchObscuredPrefs.SaveObject(key, obj);
		}

		public T Load<T>(string key) {
			return TryCatchObscuredPrefs.LoadObject<T>(key);
		}
		#endregion

		#region utils
		public void Debug(string str) {
			if(DebugMode)
				UnityEngine.Debug.Log("ObvaNex: " + str);
		}
		
		public void Error(string str) {
			UnityEngine.Debug.LogWarning("ObvaNex: " + str);
		}
		#endregion

		void OnConfigLoaded(Config cfg)
		{
			IsCfgLoaded = true;

			// The flag and the callback run even when cfg is null; only the key dump below is
			// skipped.
			if (onCfgLoadCompete != null)
				onCfgLoadCompete();

			if (cfg != null) {
				foreach (KeyValuePair<string, string> keyValue in cfg.keys) {
					Debug(keyValue.Key + " = " + keyValue.Value);
				}
			}
		}
	}
}
