// Stand-in for the game engine's services: Time, Input, Screen, Application, PlayerPrefs (kept in
// memory, saved to a file the host names), Resources, Debug, Handheld, GUI buttons.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float sTime;
		public static int captureFramerate;
		public static float time { get { return sTime; } }
		/// <summary>
		/// Without captureFramerate the step is fixed at 1/25 s, unlike Unity, whose deltaTime is
		/// the measured time of the last frame.
		/// </summary>
		public static float deltaTime { get { return captureFramerate > 0 ? 1f / captureFramerate : 1f / 25f; } }
		internal static void Advance() { sTime += deltaTime; }
		internal static void Reset() { sTime = 0; captureFramerate = 0; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static bool sHeld, sWasHeld, sNextHeld;
		static Vector2 sPosition;
		static HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sFrameKeys = new HashSet<KeyCode>(), sWasKeys = new HashSet<KeyCode>();

		/// <summary>The host's mouse: the left button's state and position from the next frame on.</summary>
		public static void SetMouse(bool held, Vector2 screenPos) { sNextHeld = held; sPosition = screenPos; }
		public static void SetKey(KeyCode key, bool held) { if (held) sKeys.Add(key); else sKeys.Remove(key); }

		internal static void BeginFrame() { sWasHeld = sHeld; sHeld = sNextHeld; sWasKeys = sFrameKeys; sFrameKeys = new HashSet<KeyCode>(sKeys); }
		internal static void Reset() { sHeld = sWasHeld = sNextHeld = false; sPosition = Vector2.zero; sKeys.Clear(); sFrameKeys.Clear(); sWasKeys.Clear(); }

		/// <summary>
		/// No touch ever arrives in this stub, unlike Unity on a touch device, so the scripts only
		/// see the mouse.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
		public static Vector3 mousePosition { get { return sPosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && sHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && sHeld && !sWasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !sHeld && sWasHeld; }
		public static bool GetKeyDown(KeyCode key) { return sFrameKeys.Contains(key) && !sWasKeys.Contains(key); }
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		static Screen() { width = 480; height = 800; }
		public static void SetResolution(int iWidth, int iHeight, bool fullscreen) { width = iWidth; height = iHeight; }
	}

	public enum SystemLanguage { Chinese, English, Japanese, Korean }

	public static class Application
	{
		public static int targetFrameRate = -1;
		/// <summary>The URLs opened so far (the phone would open them in its browser).</summary>
		public static List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
			Engine.Report("[url] " + url);
		}
	}

	/// <summary>Saved settings: in memory, written to the file that the host names in FilePath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> sValues = new Dictionary<string, string>();
		static string sPath;

		public static string FilePath
		{
			get { return sPath; }
			set
			{
				sPath = value;
				sValues.Clear();
				if (sPath == null || !File.Exists(sPath)) return;
				foreach (string aLine in File.ReadAllLines(sPath))
				{
					int aTab = aLine.IndexOf('\t');
					if (aTab > 0) sValues[aLine.Substring(0, aTab)] = aLine.Substring(aTab + 1);
				}
			}
		}

		internal static void Reset() { sPath = null; sValues.Clear(); }

		public static int GetInt(string key, int defaultValue)
		{
			string aValue;
			int aResult;
			return sValues.TryGetValue(key, out aValue) && int.TryParse(aValue, out aResult) ? aResult : defaultValue;
		}
		public static void SetInt(string key, int value) { sValues[key] = value.ToString(); }
		public static string GetString(string key, string defaultValue)
		{
			string aValue;
			return sValues.TryGetValue(key, out aValue) ? aValue : defaultValue;
		}
		/// <summary>
		/// Tabs and line breaks become spaces so each pair stays on one line of the file; Unity
		/// stores the string as given.
		/// </summary>
		public static void SetString(string key, string value) { sValues[key] = (value ?? "").Replace("\t", " ").Replace("\n", " "); }
		public static void DeleteAll() { sValues.Clear(); }
		public static void Save()
		{
			if (sPath == null) return;
			List<string> aLines = new List<string>();
			foreach (KeyValuePair<string, string> aPair in sValues) aLines.Add(aPair.Key + "\t" + aPair.Value);
			File.WriteAllLines(sPath, aLines);
		}
	}

	/// <summary>Assets by name: the host registers the prefabs and clips that the scripts load.</summary>
	public static class Resources
	{
		static Dictionary<string, Object> sAssets = new Dictionary<string, Object>();
		public static void Register(string name, Object asset) { sAssets[name] = asset; }
		internal static void Reset() { sAssets.Clear(); }
		public static Object Load(string path)
		{
			Object aAsset;
			return sAssets.TryGetValue(path, out aAsset) ? aAsset : null;
		}
		public static void UnloadUnusedAssets() { }
	}

	public static class Debug
	{
		/// <summary>
		/// Messages are dropped here, unlike Unity, which writes them to the console.
		/// </summary>
		public static void Log(object message) { }
		public static void LogError(object message) { Engine.Report("[error] " + message); }
	}

	public static class Handheld
	{
		/// <summary>How many times the phone vibrated.</summary>
		public static int VibrateCount;
		public static void Vibrate() { VibrateCount++; Engine.Report("[device] vibrate"); }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
	}

	/// <summary>Immediate-mode buttons: a button is pressed in the frame a press ends inside it (y from the top).</summary>
	public static class GUI
	{
		/// <summary>
		/// Nothing is drawn in this stub, unlike Unity's GUI.Button; only the click test is kept.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			Vector3 aMouse = Input.mousePosition;
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(aMouse.x, Screen.height - aMouse.y));
		}
	}
}
