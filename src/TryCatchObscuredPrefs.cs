/*
 * Static wrapper over ObscuredPrefs. Each getter catches any exception, logs it with
 * Debug.LogException and returns a default. Each setter writes the value and calls Save at once,
 * outside any try block. Objects are stored as JSON strings by SaveObject and read back by
 * LoadObject.
 */
using System;
using UnityEngine;
using ObvaNex.AntiCheat;

namespace ObvaNex
{
	static class TryCatchObscuredPrefs
	{
		public static ObscuredPrefs.DeviceLockLevel lockToDevice
		{
			get { return ObscuredPrefs.lockToDevice; }
			set { ObscuredPrefs.lockToDevice = value; }
		}
		
		public static bool emergencyMode
		{
			get { return ObscuredPrefs.emergencyMode;}
			set { ObscuredPrefs.emergencyMode = value;}
		}
		
		public static void SetNewCryptoKey(string newKey)
		{
			ObscuredPrefs.SetNewCryptoKey(newKey);
		}
		
		public static bool HasKey(string key)
		{
			return ObscuredPrefs.HasKey(key);
		}
		
		public static void SaveObject(string key, object obj)
		{
			ObscuredPrefs.SetString(key, JSON.Serialize(obj));
			ObscuredPrefs.Save();
		}
		
		public static T LoadObject<T>(string key)
		{
			try
			{
				// default(T) is returned when the key is missing, when the stored string is null
				// or empty, or when reading or parsing throws; for reference types that default is
				// null.
				if (ObscuredPrefs.HasKey (key))
				{
					string str = ObscuredPrefs.GetString(key);
					if(!string.IsNullOrEmpty(str))
					{
						return JSON.Parse<T>(str);
					}
				}
				return default(T);
			}
			catch(Exception e)
			{
				Debug.LogException (e);
				return default (T);
			}
		}
		
		public static T LoadObjectOrCreateDefault<T>(string key) where T : class, new()
		{
			var res = LoadObject<T>(key);
			// Turns the null from a missing or unreadable entry into a fresh T, so callers always
			// get an object.
			if(res == null)
			{
				res = new T();
			}
			return res;
		}
		
		public static double GetDouble(string key)
		{
			try
			{
				// Unlike GetInt and GetString, there is no caller-supplied default here: a failed
				// read yields 0.
				return ObscuredPrefs.GetDouble(key);
			}
			catch(Exception e)
			{
				Debug.LogException (e);
				return default (double);
			}
		}
		
		public static void SetDoubleAndSave(string key, double value)
		{
			ObscuredPrefs.SetDouble(key, value);
			ObscuredPrefs.Save();
		}
		
		public static bool GetBool(string key)
		{
			try
			{
				return ObscuredPrefs.GetBool(key);
			}
			catch(Exception e)
			{
				Debug.LogException (e);
				return default (bool);
			}
		}
		
		public static void SetBoolAndSave(string key, bool value)
		{
			ObscuredPrefs.SetBool(key, value);
			ObscuredPrefs.Save();
		}

	public static int GetInt(string key, int defaultValue = default(int))
		{
			try
			{
				// defaultValue is handed to ObscuredPrefs and is also returned if the read throws.
				return ObscuredPrefs.GetInt(key, defaultValue);
			}
			catch(Exception e)
			{
				Debug.LogException (e);
				return defaultValue;
			}
		}
		
		public static void SetIntAndSave(string key, int value)
		{
			ObscuredPrefs.SetInt(key, value);
			ObscuredPrefs.Save();
		}
		
		public static string GetString(string key, string defaultValue = "")
		{
			try
			{
				return ObscuredPrefs.GetString(key, defaultValue);
			}
			catch(Exception e)
			{
				Debug.LogException (e);
				return defaultValue;
			}
		}
		
		public static void SetStringAndSave(string key, string value)
		{
			ObscuredPrefs.SetString(key, value);
			ObscuredPrefs.Save();
		}
		
		public static void Save()
		{
			ObscuredPrefs.Save();
		}
	}
}
