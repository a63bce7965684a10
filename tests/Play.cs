using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps its state in statics (sInstance and the like): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the example does: the scene from Scene.Load, the player's commands through
/// Program.Run. A command that finds nothing to touch, or a script exception, fails the test.
/// </summary>
public abstract class Play : IDisposable
{
	protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid() + ".prefs");
	readonly List<string> mReports = new List<string>();

	protected Play() { Engine.Output += mReports.Add; }

	public void Dispose()
	{
		Engine.Output -= mReports.Add;
		File.Delete(Prefs);
	}

	protected static PlayerController Player { get { return PlayerController.sInstance; } }
	protected static PuzzleGenerator Board { get { return PlayerController.sInstance.PuzzleGenerator; } }
	protected static List<EnemyController> Enemies { get { return PlayerController.sInstance.EnemyGenerator.EnemyList; } }

	/// <summary>Starts the game (seed 1) from the prefs file, after adding the saved key, value pairs to it.</summary>
	protected void Start(params object[] saved)
	{
		List<string> lines = File.Exists(Prefs) ? File.ReadAllLines(Prefs).ToList() : new List<string>();
		for (int i = 0; i < saved.Length; i += 2) lines.Add(saved[i] + "\t" + saved[i + 1]);
		File.WriteAllLines(Prefs, lines);
		// A new process has the sound throttle fresh (Scene.Load resets only the public statics).
		typeof(SoundController).GetField("mLastPlayedTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0f);
		Scene.Load(Prefs, 1);
	}

	/// <summary>A first run, 4 s in: the opening's lines tapped through, into the tutorial's first step.</summary>
	protected static readonly string[] Opening = { "wait 8", "tap Base", "wait 3", "tap Base", "wait 3", "tap Base", "wait 3", "tap Base", "wait 3", "tap Base", "wait 3" };

	/// <summary>A later run (tutorial done): the first tap on the opening goes to the island.</summary>
	protected void Island(params object[] saved)
	{
		Start(new object[] { "Tutorial", 0, "ShowPotion", 0 }.Concat(saved).ToArray());
		Do("wait 1", "tap Base", "wait 3");
	}

	/// <summary>The island, then the forest page's stage (1 based) begun from its status panel.</summary>
	protected void Battle(int stage, params object[] saved)
	{
		Island(saved);
		Do("tap Forests", "tap UIStageButtonForest " + stage, "tap ButtonStart", "wait 1");
	}

	protected void Do(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string command in commands) Program.Run(command, output);
		string text = output.ToString();
		Assert.False(System.Text.RegularExpressions.Regex.IsMatch(text, "nothing touchable|takes no touch|lies under|no tile in|cannot: "), text);
		Assert.DoesNotContain(mReports, r => r.StartsWith("[exception]"));
	}

	/// <summary>The debug panel's own button (GUI rect 360,10,50,50 from the top), then its buttons.</summary>
	protected void DebugPanel(params string[] buttons)
	{
		Do("touch 385 765", "wait 1");
		foreach (string button in buttons) Do("tap " + button);
	}

	/// <summary>Touches the screen where the world point is.</summary>
	protected void Touch(Vector3 world)
	{
		Vector3 at = Camera.main.WorldToScreenPoint(world);
		Do(FormattableString.Invariant($"touch {at.x} {at.y}"));
	}

	protected static GUIPanel Panel(string name) { return GUIPanelManager.GetPanel(name); }

	protected static bool Shown(string name)
	{
		GUIPanel panel = Panel(name);
		return panel.gameObject.active && (panel.mPanelState == GUIPanel.GUIPanelState.STAY_SHOW || panel.mPanelState == GUIPanel.GUIPanelState.SHOW);
	}

	/// <summary>The live object of that name (or path A/B) that is active with its parents.</summary>
	protected static GameObject Find(string path)
	{
		string[] names = path.Split('/');
		return Engine.Objects.FirstOrDefault(go => go.activeInHierarchy && Named(go, names[names.Length - 1])
			&& (names.Length == 1 || go.transform.parent != null && Named(go.transform.parent.gameObject, names[0])));
	}

	static bool Named(GameObject go, string name) { return go.name.Replace("(Clone)", string.Empty) == name; }

	protected static string Text(string path) { return Find(path).GetComponent<exSpriteFont>().text; }

	protected static string Str(string id) { return GameString.GetString(id); }

	/// <summary>The saved StageStar value: the given stars for the first stages, 0 for the rest.</summary>
	protected static string Stars(int count, int star = 3)
	{
		return string.Join(",", Enumerable.Range(0, 225).Select(i => i < count ? star : 0));
	}

	/// <summary>The saved StageStar value with these stars first.</summary>
	protected static string Stars(int[] first)
	{
		return string.Join(",", Enumerable.Range(0, 225).Select(i => i < first.Length ? first[i] : 0));
	}

	protected static int Children(GameObject go, string name)
	{
		return Enumerable.Range(0, go.transform.childCount).Count(i => go.transform.GetChild(i).name.Replace("(Clone)", string.Empty) == name);
	}

	/// <summary>A cell whose tile the player can drag one to the right (two idle tiles of two kinds).</summary>
	protected static int Swappable()
	{
		PuzzleItem[] cells = Board.PlaceObjects;
		return Enumerable.Range(0, 34).First(i => i % 7 < 6 && cells[i].State == PuzzleItem.PuzzleItemState.STAY
			&& cells[i + 1].State == PuzzleItem.PuzzleItemState.STAY && cells[i].PuzzleType != cells[i + 1].PuzzleType);
	}

	/// <summary>One turn, as the player takes it: a swap.</summary>
	protected void Swap() { Do("swap " + Swappable() + " right"); }

	/// <summary>One turn as the game counts it (what a swap does besides swapping).</summary>
	protected static void Turn() { StageController.sInstance.IncrementStageIndex(true); }

	/// <summary>
	/// Lays the board out: one string a row, a digit a PuzzleItemType, '.' a tile that matches
	/// nothing around it (kinds 3 to 5); then the game marks the matches, as after a refill.
	/// </summary>
	protected void Lay(params string[] rows)
	{
		for (int i = 0; i < Board.PlaceObjects.Length; i++)
		{
			int x = i % Board.Width, y = i / Board.Width;
			char c = rows[y][x];
			UnityEngine.Object.Destroy(Board.PlaceObjects[i].gameObject);
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(Board.PuzzleObjectPrefabs[c == '.' ? 3 + (x + 2 * y) % 3 : c - '0']);
			go.transform.parent = Board.transform;
			PuzzleItem tile = go.GetComponent<PuzzleItem>();
			tile.Initialize(Board);
			tile.SetIndex(i);
			go.transform.localPosition = new Vector3(tile.X * Board.GridSize, tile.Y * Board.GridSize, 0);
			Board.PlaceObjects[i] = tile;
		}
		Board.DetectContinuous();
		Do("wait 0.2");
	}
}
