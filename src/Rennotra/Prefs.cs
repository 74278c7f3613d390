/*
 * Static wrappers over PlayerPrefs for bools, doubles and timestamps, plus global audio settings
 * that SaveGameSettings writes and LoadGameSettings reads back under four keys that must match in
 * both methods.
 */
using UnityEngine;

namespace Rennotra
{
	public static class Prefs
	{
		public static float soundVolume = 1.0f;
		public static float musicVolume = 1.0f;

		public static bool soundEnabled = true;
		public static bool musicEnabled = true;

		/// <summary>
		/// Reads a stored ToBinary string; when the key is missing, the default is the current
		/// time, so the result is roughly now.
		/// </summary>
		public static System.DateTime TimeFromBinary(string sourceString)
		{
			return System.DateTime.FromBinary(System.Convert.ToInt64(PlayerPrefs.GetString(sourceString, CurrentBinaryTimeString())));
		}

		public static string CurrentBinaryTimeString()
		{
			return System.DateTime.Now.ToBinary().ToString();
		}

		public static bool GetBool(string key, int defaultValue = 1)
		{
			return Math.Math.IntToBool(PlayerPrefs.GetInt(key, defaultValue));
		}

		public static double GetDouble(string key, double defaultValue = 0.0)
		{
			// Doubles are stored as strings in the round-trip "R" format, so SetDouble and
			// GetDouble lose no precision.
			return double.Parse(PlayerPrefs.GetString(key, defaultValue.ToString("R")));
		}

		public static bool GetBool(string key, bool defaultValue = true)
		{
			return Math.Math.IntToBool(PlayerPrefs.GetInt(key, Math.Math.BoolToInt(defaultValue)));
		}

		public static void SetDouble(string key, double d)
		{
			PlayerPrefs.SetString(key, d.ToString("R"));
		}

		public static void SetBool(string key, bool b)
		{
			PlayerPrefs.SetInt(key, Math.Math.BoolToInt(b));
		}

		public static void SaveGameSettings()
		{
			Prefs.SetBool("SoundEnabled", soundEnabled);
			Prefs.SetBool("MusicEnabled", musicEnabled);
			Prefs.SetBool("AudioEnabled", Audio.enabled);
			Prefs.SetBool("VibrationEnabled", Vibration.isEnabled);
		}

		public static void LoadGameSettings()
		{
			// The int literal 1 selects the int overload of GetBool and is the default when a key
			// is missing.
			soundEnabled = Prefs.GetBool("SoundEnabled", 1);
			musicEnabled = Prefs.GetBool("MusicEnabled", 1);
			Audio.enabled = Prefs.GetBool("AudioEnabled", 1);
			Vibration.isEnabled = Prefs.GetBool("VibrationEnabled", 1);
		}
	}
}
