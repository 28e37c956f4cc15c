// Stand-in for the Unity engine: input fed by the host, and PlayerPrefs kept in a plain text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { None, Escape, C, S, R, Space, Return }

	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<string> buttons = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly List<string> joysticks = new List<string>();

		// Host side: a key or button is down and up again within the next frame.
		public static void PressKey(KeyCode key) { keys.Add(key); }
		public static void PressButton(string name) { buttons.Add(name); }
		public static void SetAxis(string name, float value) { axes[name] = Mathf.Clamp(value, -1, 1); }
		internal static void EndFrame() { keys.Clear(); buttons.Clear(); }
		internal static void Reset() { EndFrame(); axes.Clear(); joysticks.Clear(); }

		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		/// <summary>
		/// Up reports in the same frame as down, unlike Unity, where GetKeyUp is true only on
		/// release.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return keys.Contains(key); }
		public static bool GetButtonDown(string name) { return name != null && buttons.Contains(name); }
		/// <summary>
		/// An unset axis gives 0, unlike Unity, which throws for an axis not in its input settings.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
		public static string[] GetJoystickNames() { return joysticks.ToArray(); }
	}

	public static class PlayerPrefs
	{
		/// <summary>The file the settings live in; the host may point it elsewhere (tests do).</summary>
		public static string path = "karting.prefs";
		static Dictionary<string, string> values;
		static string loadedFrom;

		static Dictionary<string, string> Values()
		{
			if (values != null && loadedFrom == path) return values;
			values = new Dictionary<string, string>();
			loadedFrom = path;
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
				{
					int eq = line.IndexOf('=');
					if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
				}
			return values;
		}

		/// <summary>
		/// Writes the file on every set, unlike Unity, which writes on Save or on quit.
		/// </summary>
		static void Set(string key, string value) { Values()[key] = value; Save(); }
		public static void Save() { File.WriteAllLines(path, Values().Select(p => p.Key + "=" + p.Value)); }
		public static bool HasKey(string key) { return Values().ContainsKey(key); }
		public static void DeleteAll() { Values().Clear(); Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int fallback) { return Values().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : fallback; }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float fallback) { return Values().TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : fallback; }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return Values().TryGetValue(key, out string v) ? v : ""; }
		public static void SetString(string key, string value) { Set(key, value); }
	}
}
