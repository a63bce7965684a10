// The start: loads the scene, then plays the player's commands from standard input (one a line,
// # starts a comment) at the game's 25 frames a second, printing the screen as text on request and
// the engine's reports (exceptions, opened URLs, phone calls) as they happen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string prefs = null;
		int? seed = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--prefs") prefs = args[i + 1];
			else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
		}
		Engine.Output += Console.WriteLine;
		Scene.Load(prefs, seed);
		string line;
		while ((line = Console.ReadLine()) != null && Run(line, Console.Out)) { }
	}

	/// <summary>Plays one command line; false for quit.</summary>
	public static bool Run(string line, TextWriter output)
	{
		int hash = line.IndexOf('#');
		string[] words = (hash < 0 ? line : line.Substring(0, hash)).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		output.WriteLine("> " + string.Join(" ", words));
		try
		{
			switch (words[0])
			{
				case "tap": Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 1, output); break;
				case "touch": Press(new Vector2(F(words[1]), F(words[2])), new Vector2(F(words[1]), F(words[2]))); break;
				case "drag": Press(new Vector2(F(words[1]), F(words[2])), new Vector2(F(words[3]), F(words[4]))); break;
				case "tile": TapTile(int.Parse(words[1]), output); break;
				case "swap": Swap(int.Parse(words[1]), words[2], output); break;
				case "key":
					Input.SetKey(KeyCode.Escape, true);
					Engine.Frame();
					Input.SetKey(KeyCode.Escape, false);
					break;
				case "wait": Engine.Run(F(words[1])); break;
				case "pause": Engine.ApplicationPause(true); break;
				case "resume": Engine.ApplicationPause(false); break;
				case "show": output.Write(Show()); break;
				case "board": output.Write(Board()); break;
				case "quit": return false;
				default: output.WriteLine("unknown command: " + words[0]); break;
			}
		}
		catch (Exception e)
		{
			output.WriteLine("cannot: " + e.Message);
		}
		return true;
	}

	static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	/// <summary>Touches the screen at pixel from (origin bottom left), moves to to over several frames, releases, runs a frame more.</summary>
	public static void Press(Vector2 from, Vector2 to)
	{
		Input.SetMouse(true, from);
		Engine.Frame();
		if (from != to)
		{
			for (int i = 1; i <= 8; i++)
			{
				Input.SetMouse(true, Vector2.Lerp(from, to, i / 8f));
				Engine.Frame();
			}
		}
		Input.SetMouse(false, to);
		Engine.Frame();
		// One more frame: panels move and show or hide in the frame after a press.
		Engine.Frame();
	}

	static Vector2 ScreenOf(GameObject go)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
		return new Vector2(p.x, p.y);
	}

	/// <summary>Notes when something else in front would take a touch meant for go.</summary>
	static void CheckFront(GameObject go, Vector2 at, TextWriter output)
	{
		RaycastHit hit;
		if (!Physics.Raycast(Camera.main.ScreenPointToRay(at), out hit)) output.WriteLine("(" + Name(go) + " takes no touch)");
		else if (hit.transform.gameObject != go) output.WriteLine("(" + Name(go) + " lies under " + Name(hit.transform.gameObject) + ")");
	}

	/// <summary>Taps the visible touchable object NAME, or A/B for a B under an A; index picks among several.</summary>
	public static void Tap(string path, int index, TextWriter output)
	{
		List<GameObject> found = new List<GameObject>();
		string[] names = path.Split('/');
		foreach (GameObject go in Engine.Objects)
		{
			Collider collider = go.GetComponent<Collider>();
			if (collider == null || !collider.enabled || !Visible(go) || Name(go) != names[names.Length - 1]) continue;
			int n = names.Length - 2;
			for (Transform t = go.transform.parent; t != null && n >= 0; t = t.parent)
				if (Name(t.gameObject) == names[n]) n--;
			if (n < 0) found.Add(go);
		}
		if (found.Count < index)
		{
			output.WriteLine("nothing touchable on the screen named " + path + (index > 1 ? " (" + index + ")" : ""));
			return;
		}
		if (found.Count > 1 && index == 1) output.WriteLine("(" + found.Count + " of " + path + ", tapped the first)");
		GameObject target = found[index - 1];
		Vector2 at = ScreenOf(target);
		CheckFront(target, at, output);
		Press(at, at);
	}

	static PuzzleItem TileAt(int cell, TextWriter output)
	{
		PuzzleItem[] cells = PlayerController.sInstance.PuzzleGenerator.PlaceObjects;
		if (cells != null && cell >= 0 && cell < cells.Length && cells[cell] != null) return cells[cell];
		output.WriteLine("no tile in cell " + cell);
		return null;
	}

	public static void TapTile(int cell, TextWriter output)
	{
		PuzzleItem tile = TileAt(cell, output);
		if (tile == null) return;
		Vector2 at = ScreenOf(tile.gameObject);
		CheckFront(tile.gameObject, at, output);
		Press(at, at);
	}

	/// <summary>Drags the tile of a cell one cell left, right, up or down.</summary>
	public static void Swap(int cell, string direction, TextWriter output)
	{
		PuzzleItem tile = TileAt(cell, output);
		if (tile == null) return;
		int index = Array.IndexOf(new[] { "left", "right", "up", "down" }, direction);
		if (index < 0)
		{
			output.WriteLine("direction: left, right, up or down");
			return;
		}
		Vector2 step = new[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1) }[index];
		Vector2 at = ScreenOf(tile.gameObject);
		CheckFront(tile.gameObject, at, output);
		Press(at, at + step * PlayerController.sInstance.PuzzleGenerator.GridSize / (2f * Camera.main.orthographicSize / Screen.height));
	}

	// The screen as text

	static string Name(GameObject go) { return go.name.Replace("(Clone)", string.Empty); }

	/// <summary>Shown: the object's own flag on (the engine's rule, as its raycasts and updates follow), inside the screen, its renderer on.</summary>
	static bool Visible(GameObject go)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
		Renderer renderer = go.GetComponent<Renderer>();
		return go.active && p.x > 0 && p.x < Screen.width && p.y > 0 && p.y < Screen.height && (renderer == null || renderer.enabled);
	}

	static GUIController Owner(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			GUIController controller = t.GetComponent<GUIController>();
			if (controller != null) return controller;
		}
		return null;
	}

	/// <summary>
	/// Each visible panel with its buttons (and the clip a button shows), its labels with their text
	/// and its sprites' clips; then labels outside any panel; then the music.
	/// </summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		List<GameObject> objects = new List<GameObject>(Engine.Objects);
		List<GameObject> loose = new List<GameObject>(objects);
		foreach (GameObject panel in objects)
		{
			GUIController controller = panel.GetComponent<GUIController>();
			if (controller == null || !panel.active) continue;
			StringBuilder buttons = new StringBuilder(), labels = new StringBuilder();
			foreach (GameObject go in objects)
			{
				if (Owner(go) != controller || !Visible(go)) continue;
				loose.Remove(go);
				exSpriteFont label = go.GetComponent<exSpriteFont>();
				exSpriteAnimation clip = go.GetComponent<exSpriteAnimation>();
				string shows = clip == null || clip.CurrentClip == null ? "" : "(" + clip.CurrentClip + ")";
				if (go == panel) buttons.Insert(0, shows);
				else if (IsButton(go)) buttons.Append(" " + Name(go) + shows + Captions(go, objects));
				else if (label != null && !string.IsNullOrEmpty(label.text) && (go.transform.parent == null || !IsButton(go.transform.parent.gameObject))) labels.AppendLine("  " + Path(go, panel) + ": " + label.text.Replace("\n", " / "));
				else if (shows != "") labels.AppendLine("  " + Path(go, panel) + " " + shows);
			}
			// A panel slid off the screen may leave a button on it (the menu's castle).
			if (Visible(panel) || buttons.Length > 0 || labels.Length > 0) text.AppendLine("[" + Name(panel) + (Visible(panel) ? "" : ", hidden") + "]" + buttons);
			text.Append(labels);
		}
		foreach (GameObject go in loose)
		{
			exSpriteFont label = go.GetComponent<exSpriteFont>();
			if (label != null && Owner(go) == null && Visible(go) && !string.IsNullOrEmpty(label.text))
				text.AppendLine(Path(go, null) + ": " + label.text.Replace("\n", " / "));
		}
		text.AppendLine("music: " + (Scene.Music.isPlaying ? Scene.Music.clip.name : "none") + (AudioListener.pause ? " (muted)" : ""));
		return text.ToString();
	}

	static bool IsButton(GameObject go) { return go.GetComponent<Collider>() != null && go.GetComponent<Collider>().enabled; }

	/// <summary>The texts a button's visible labels show, as [a b].</summary>
	static string Captions(GameObject button, List<GameObject> objects)
	{
		List<string> texts = new List<string>();
		foreach (GameObject go in objects)
		{
			exSpriteFont label = go.GetComponent<exSpriteFont>();
			if (label != null && go.transform.parent == button.transform && Visible(go) && !string.IsNullOrEmpty(label.text)) texts.Add(label.text);
		}
		return texts.Count == 0 ? "" : "[" + string.Join(" ", texts) + "]";
	}

	static string Path(GameObject go, GameObject panel)
	{
		Transform parent = go.transform.parent;
		return parent == null || parent.gameObject == panel || parent.GetComponent<GUIController>() != null ? Name(go) : Name(parent.gameObject) + "/" + Name(go);
	}

	static readonly string Kinds = "IWFTPB";

	/// <summary>
	/// The board row by row (kind letter; * matched, # a square's master), the enemies of each column
	/// with HP and rows above their wall, each wall's HP, the turn and the wave.
	/// </summary>
	public static string Board()
	{
		StringBuilder text = new StringBuilder();
		PuzzleGenerator puzzle = PlayerController.sInstance.PuzzleGenerator;
		StageController stage = StageController.sInstance;
		EnemyGenerator enemies = PlayerController.sInstance.EnemyGenerator;
		Stage played = GameManager.sInstance.Tutorial ? stage.Tutorial : stage.stageList[stage.Stage];
		text.AppendLine(string.Format("stage {0}  turn {1}  wave {2}/{3}  item {4}", GameManager.sInstance.Tutorial ? "tutorial" : (stage.Stage + 1).ToString(),
			stage.GetStageIndex(), stage.mWaveIndex, played.waveList.Length, puzzle.UseItem));
		for (int y = 0; y < puzzle.Height; y++)
		{
			text.Append(" ");
			for (int x = 0; x < puzzle.Width; x++)
			{
				PuzzleItem tile = puzzle.PlaceObjects[y * puzzle.Width + x];
				text.Append(tile == null ? " . " : " " + Kinds[(int)tile.PuzzleType] + (tile.IsMaster ? "#" : tile.State == PuzzleItem.PuzzleItemState.ACTIVE ? "*" : " "));
			}
			text.AppendLine();
		}
		for (int x = 0; x < enemies.EmitPoints.Length; x++)
		{
			List<EnemyController> column = enemies.EnemyList.FindAll(e => e != null && e.Column == x);
			if (column.Count == 0) continue;
			column.Sort((a, b) => a.transform.position.y.CompareTo(b.transform.position.y));
			float wallLine = WallGenerator.sInstance.WallPoints[x].transform.position.y + enemies.EnemySize.y;
			text.Append("column " + x + ":");
			foreach (EnemyController enemy in column)
				text.Append(string.Format(" {0} hp {1:0.#} row {2:0.#};", Name(enemy.gameObject), enemy.HP, (enemy.transform.position.y - wallLine) / enemies.EnemySize.y));
			text.AppendLine();
		}
		text.Append("walls:");
		for (int x = 0; x < 7; x++)
		{
			WallController wall = WallGenerator.sInstance.GetWall(x);
			text.Append(wall == null ? " -" : string.Format(" {0:0.#}/{1:0.#}{2}", wall.CurrentHP, wall.MaxHP, wall.IsBroken ? "x" : ""));
		}
		text.AppendLine();
		PlayerController player = PlayerController.sInstance;
		text.AppendLine(string.Format("this stage: exp {0} waru {1} best combo {2}", player.StageExp, player.StageWaru, player.StageComboCount));
		return text.ToString();
	}
}
