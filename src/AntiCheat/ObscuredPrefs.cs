using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace ObvaNex.AntiCheat
{
	/// <summary>
	/// PlayerPrefs where neither a key nor a value stands as plain text: both are XORed with the
	/// crypto key and Base64-encoded. A value is stored after the device id that locks it (empty
	/// when unlocked) and a line break.
	/// </summary>
	internal static class ObscuredPrefs
	{
		public enum DeviceLockLevel
		{
			None,
			Soft,
			Strict
		}

		private const char Separator = '\n';

		/// <summary>
		/// Soft and Strict store the device id with each value written. A value of another device
		/// reads as missing, and under Strict so does a value with no id, unless emergencyMode is on.
		/// </summary>
		public static DeviceLockLevel lockToDevice = DeviceLockLevel.None;
		public static bool emergencyMode;

		private static string s_cryptoKey = "ObvaNex.ObscuredPrefs";

		public static void SetNewCryptoKey(string newKey)
		{
			s_cryptoKey = newKey;
		}

		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(Encrypt(key));
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Read(key) ?? defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Write(key, value);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value = Read(key);
			return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value)
		{
			Write(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static double GetDouble(string key)
		{
			string value = Read(key);
			return value == null ? 0.0 : double.Parse(value, CultureInfo.InvariantCulture);
		}

		public static void SetDouble(string key, double value)
		{
			Write(key, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static bool GetBool(string key)
		{
			string value = Read(key);
			return value != null && bool.Parse(value);
		}

		public static void SetBool(string key, bool value)
		{
			Write(key, value.ToString());
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Returns null when the key is missing or its value is locked away from this device, and
		/// throws when the stored value does not decode.
		/// </summary>
		private static string Read(string key)
		{
			string storedKey = Encrypt(key);
			if (!PlayerPrefs.HasKey(storedKey))
				return null;

			string stored = Decrypt(PlayerPrefs.GetString(storedKey));
			int split = stored.IndexOf(Separator);
			if (split < 0)
				throw new FormatException("The stored value of " + key + " does not decode");

			string deviceId = stored.Substring(0, split);
			bool locked = deviceId.Length > 0 ? deviceId != SystemInfo.deviceUniqueIdentifier : lockToDevice == DeviceLockLevel.Strict;
			return locked && !emergencyMode ? null : stored.Substring(split + 1);
		}

		private static void Write(string key, string value)
		{
			string deviceId = lockToDevice == DeviceLockLevel.None ? "" : SystemInfo.deviceUniqueIdentifier;
			PlayerPrefs.SetString(Encrypt(key), Encrypt(deviceId + Separator + value));
		}

		private static string Encrypt(string text)
		{
			return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
		}

		private static string Decrypt(string text)
		{
			return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text)));
		}

		private static byte[] Xor(byte[] data)
		{
			byte[] key = Encoding.UTF8.GetBytes(s_cryptoKey);
			for (int i = 0; i < data.Length; i++)
				data[i] ^= key[i % key.Length];
			return data;
		}
	}
}
