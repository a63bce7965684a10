// The scene the game's scripts expect, built in code as the engine would load it: objects named as
// the scripts look them up, their fields filled (values from Data/, references here), blank art,
// and clips that carry the events the scripts wait for. The example and the tests both start here.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Load resets the engine and hands Build over to it. Build creates every object through Obj, which
/// records it in sMade, and ApplyData then walks that list to fill fields from Data/. Camera, Gui
/// and Music are set during Build and stay set until the next Load replaces them. Program.Show
/// reads Music to report what plays.
/// </summary>
public static class Scene
{
	/// <summary>The main camera, the GUI root and the music player, for the host's screen printout.</summary>
	public static Camera Camera;
	/// <summary>
	/// Parent of every panel made with the two-argument Panel overload. It is assigned in Build
	/// before the first such call, because a panel made while it was still unset would get no
	/// parent.
	/// </summary>
	public static GameObject Gui;
	/// <summary>
	/// The same AudioSource as the SoundController's BGMPlayer, so the printout's "music:" line
	/// reports exactly what that controller plays.
	/// </summary>
	public static AudioSource Music;

	/// <summary>
	/// Every object Obj made in the current Build, in creation order, prefabs included. It is
	/// replaced at the start of each Build, so ApplyData only ever sees the scene being built.
	/// </summary>
	static List<GameObject> sMade;

	/// <summary>
	/// Starts the game afresh: the saved progress comes from (and goes to) iPrefsFile, Random is
	/// seeded with iSeed, then the scene is built and woken. No frame has run yet.
	/// </summary>
	public static void Load(string iPrefsFile = null, int? iSeed = null)
	{
		Engine.Reset();
		// A new start, as a new process would have it (the engine leaves the game's statics alone).
		GameManager.CurrentStage = GameManager.CurrentWorld = GameManager.CurrentScenario = 0;
		// These statics outlive a Load in the same process, so a second Load (as the tests do)
		// would otherwise start with the previous run's stage and vibration time.
		SoundController.mVibeTime = 0;
		// With no file given, PlayerPrefs keeps whatever path it already had, including one set by
		// an earlier Load.
		if (iPrefsFile != null) PlayerPrefs.FilePath = iPrefsFile;
		// The seed is set before the scene is built, so every random draw from building onward
		// follows it. Without a seed the generator simply carries on from its current state.
		if (iSeed.HasValue) UnityEngine.Random.seed = iSeed.Value;
		// Build is passed as a delegate rather than called here; the engine decides when it runs.
		Engine.LoadScene(Build);
	}

	/// <summary>
	/// World position of a touch slot (column 0..9, row 0..13). Every touchable thing has a slot of
	/// its own, above the board, so no two of them overlap whatever is shown.
	/// </summary>
	public static Vector3 Slot(int c, int r) { return new Vector3(-216 + 48 * c, 384 - 32 * r, 0); }

	/// <summary>
	/// The order of creation is the order of sMade and, for system objects, the order their Starts
	/// run. Data from Data/ is applied near the end, once every object exists. After that,
	/// references that JSON cannot hold are written, so they win over anything the data set.
	/// </summary>
	static void Build()
	{
		// A fresh list per build keeps ApplyData from touching objects left over from a previous
		// scene.
		sMade = new List<GameObject>();

		// The camera sits at z -10. The GUI root below is placed at local z 10 under it, which
		// puts panels at world z 0.
		GameObject cam = Obj("Main Camera", null, 0, 0, -10);
		// Camera.main looks the camera up by this tag, and Program's touch and visibility checks
		// all go through Camera.main.
		cam.tag = "MainCamera";
		Camera = cam.AddComponent<Camera>();
		// Half the view's height is 400, so world y runs from -400 to 400. Program.Swap divides 2
		// × 400 by Screen.height to get world units per pixel; on a screen 800 pixels high, that
		// is 1 unit per pixel.
		Camera.orthographicSize = 400;

		// System objects (made first: their Starts run first).
		GameManager manager = Obj("GameManager").AddComponent<GameManager>();
		SoundController sound = Obj("SoundController").AddComponent<SoundController>();
		sound.gameObject.AddComponent<AudioSource>();
		sound.BGMPlayer = Music = Obj("BGM", sound.gameObject).AddComponent<AudioSource>();
		// One clip per enum name, ordered by value and named after it, so a clip's name tells
		// which BGMClips member it stands for. SEList below is built the same way.
		sound.BGMList = Array.ConvertAll(Enum.GetNames(typeof(BGMClips)), n => new AudioClip(n));
		sound.SEList = Array.ConvertAll(Enum.GetNames(typeof(SEClips)), n => new AudioClip(n));
		// The string table is filled during Build, before any Start runs, because labels with a
		// string ID look their text up at Start.
		Obj("GameString").AddComponent<GameString>().Strings = ReadStrings();
		Obj("ShopItems").AddComponent<ShopItems>();
		SystemController system = Obj("SystemController").AddComponent<SystemController>();
		// EnemyGenerator picks a prefab by EnemyID value, MIGAWARI taking slot 0; META (ID 0 means "the wave's default") comes last.
		// The healers' spell: it flies to the healed enemy and bursts there.
		GameObject heal = Obj("MagicHeal");
		heal.AddComponent<ParticleEmitter>();
		heal.AddComponent<MagicHeal>().MagicHealChild = Prefab(Sprite("MagicHealChild", null));
		// The mages' bullet, cast at the wall they attack.
		GameObject bullet = Sprite("MagicBullet", null);
		bullet.AddComponent<MagicBullet>();
		// Seventeen enemy prefabs. Index 0 is MIGAWARI, index 16 is META, and each index in
		// between is named by casting it to EnemyID; for example, i = 3 gives
		// ((EnemyID)3).ToString(). Every enemy gets the heal prefab, but Enemy keeps the bullet
		// only for names that start with MAGE.
		system.EnemyList = Many(17, i => Enemy(i == 0 ? "MIGAWARI" : i == 16 ? "META" : ((EnemyID)i).ToString(), Prefab(heal), Prefab(bullet)));
		WaveController waves = Obj("WaveController").AddComponent<WaveController>();
		AdviceMessages advice = Obj("AdviceMessages").AddComponent<AdviceMessages>();
		Obj("ShopReceiver").AddComponent<ShopReceiver>();
		PlayerController player = Obj("PlayerController").AddComponent<PlayerController>();
		player.gameObject.AddComponent<LevelController>();
		player.WaveController = waves;
		// The banner is placed at y -400, the bottom edge of the camera's view.
		player.AdvertisementOffsetObjects = new[] { Sprite("AdBanner", null, 0, -400) };

		// Battle: enemies come down seven columns onto seven walls above the 7x5 board.
		GameObject field = Obj("Field", null, 0, 185);
		manager.TutorialBackgroundParent = field.transform;
		// The field sits at y 185, so this object ends up at world (-192, 449). StageController
		// and EnemyGenerator share it, and the emit points are children made at its own origin.
		GameObject stageObject = Obj("StageController", field, -192, 264);
		StageController stage = player.StageController = stageObject.AddComponent<StageController>();
		EnemyGenerator enemies = player.EnemyGenerator = stageObject.AddComponent<EnemyGenerator>();
		enemies.EmitPoints = Many(7, i => Obj("EmitPoint" + i, stageObject));
		// Program.Board divides enemy heights by this y to express distances in rows.
		enemies.EnemySize = new Vector2(64, 64);
		enemies.IceSpritePrefab = Prefab(Sprite("IceSprite", null));
		enemies.PoisonParticlePrefab = Prefab(Obj("PoisonParticle"));
		WallGenerator walls = player.WallGenerator = Obj("WallGenerator", null, -192, -60).AddComponent<WallGenerator>();
		walls.WallPoints = Many(7, i => Obj("WallPoint" + i, walls.gameObject));
		// Walls are 64 wide, the same as an enemy's width, but only 32 high.
		walls.WallSize = new Vector2(64, 32);
		walls.Walls = new[] { Wall("Slime"), Wall("Golem"), Wall("Monolith") };
		GameObject bar = Obj("HealthBar");
		bar.AddComponent<HealthBar>();
		Sprite("Bar", bar);
		// The health bar prefab carries one child sprite named Bar.
		walls.HealthBar = Prefab(bar);
		enemies.WallGenerator = walls;
		PuzzleGenerator puzzle = player.PuzzleGenerator = Obj("PuzzleGenerator", null, -192, -103).AddComponent<PuzzleGenerator>();
		// The prefab at index i has PuzzleItemType value i. Program.Board's six-letter Kinds
		// string and the tutorial kinds below both index by that same value.
		puzzle.PuzzleObjectPrefabs = Many(6, i => Tile((PuzzleItemType)i));
		GameObject bomb = Sprite("SpatialBomb", null, 0, 0, -60);
		bomb.AddComponent<SpatialBomb>();
		// The bomb's two sprite clips never end, as SpriteAnim makes them. Its AnimateAppear clip
		// fires OnAppeared at 0.1 s and OnExploded at 0.4 s.
		SpriteAnim(bomb, "PuzzleStayLarge SpatialBombEmit");
		Anim(bomb, Clip("AnimateAppear", 0.4f, Ev(0.1f, "OnAppeared"), Ev(0.4f, "OnExploded")));
		puzzle.SpatialBomb = Prefab(bomb);
		puzzle.HealingEffect = Prefab(Sprite("HealingEffect", null));
		GameObject roulette = Sprite("SpriteRoulette", null);
		roulette.AddComponent<SpriteRoulette>();
		puzzle.SpriteRoulette = Prefab(roulette);

		// GUI: the panel manager's panels, the battle HUD and the debug panel, under the camera.
		Gui = Obj("GUI", cam, 0, 0, 10);
		GUIPanelManager panels = Gui.AddComponent<GUIPanelManager>();

		// Passing false makes a panel start in STAY_SHOW, while true makes it start hidden.
		GUIIslandPanel island = Panel<GUIIslandPanel>("IslandPanel", false);
		GameObject I = island.gameObject;
		island.SeaSprite = Sprite("Sea", I).GetComponent<exSprite>();
		island.WaveSprite = Sprite("Wave", I).GetComponent<exSprite>();
		island.Forest = Button("Forests", I, 0, 7);
		Anim(island.Forest, Loop("TintAnim"));
		// The array holds the LOCKED labels, not the Cave and Castle buttons. Since each label is
		// a child of its button, Show prints it among that button's captions.
		island.Locks = new[] { Label("Lock", Button("Cave", I, 1, 7), "LOCKED").gameObject, Label("Lock", Button("Castle", I, 2, 7), "LOCKED").gameObject };
		island.DailyPresent = Button("Present", I, 3, 7);
		Button("Kuma", I, 4, 7);
		island.Akumazo = Button("Akumazou", I, 5, 7);
		// The Akumazou button can show one of two sprite clips.
		SpriteAnim(island.Akumazo, "Akumazo AkumazoGold");

		GUIBasePanel basePanel = Panel<GUIBasePanel>("BasePanel", true);
		GameObject B = basePanel.gameObject;
		// Hidden, it slides 240 to the right: the menu leaves the screen, the castle stays on it.
		basePanel.transition = GUIPanelTransition.LEFT;
		basePanel.MoveDeltaMode = GUIPanel.GUIMoveDeltaMode.VALUE;
		basePanel.MoveDelta = 240;
		// With this off, the hidden menu stays active. DarkCastle's slot is at world x -168, so
		// after the 240 slide it sits at x 72.
		basePanel.DeactiveOnHide = false;
		basePanel.DarkCastle = Button("DarkCastle", B, 1, 13);
		Anim(basePanel.DarkCastle, Loop("TintAnim"));
		Button("UIShopButton", B, 6, 11);
		Button("UIOptionButton", B, 7, 11);
		Button("UILibraryButton", B, 8, 11);
		basePanel.StatusButton = Button("StatusButton", B, 9, 11);
		Button("UIHelpButton", B, 6, 12);
		Button("Back", B, 7, 12);

		GUIStageSelectorPanel select = Panel<GUIStageSelectorPanel>("StageSelectPanel", true);
		GameObject S = select.gameObject;
		select.StageController = stage;
		select.TitleText = Label("Title", S);
		select.ScenarioIcon = Sprite("ScenarioIcon", S);
		SpriteAnim(select.ScenarioIcon, "dai1s dai2s dai3s dai4s");
		select.ScenarioIconText = Label("ScenarioName", select.ScenarioIcon);
		// A single NEW prefab is shared by the stage selector and the scenario panel further down.
		GameObject newIcon = Prefab(Label("NewIcon", null, "NEW").gameObject);
		select.NewIconPrefab = newIcon;
		select.NewIconPosition = new Vector3(0, 8, -1);
		// Slot(0, 8) is (-216, 128, 0). Vector3.back × 2 moves that to z -2, and the two deltas
		// below match the slot grid's spacing.
		select.ButtonFirstPosition = Slot(0, 8) + Vector3.back * 2;
		select.ButtonDeltaX = 48;
		select.ButtonDeltaY = 32;
		Button("StageSelectorBack", S, 1, 6);

		GUIHonorPanel honor = Panel<GUIHonorPanel>("HonorPanel", false);
		honor.gameObject.AddComponent<HonorName>();
		SpriteAnim(honor.gameObject, "Honor_01 Honor_02 Honor_03 Honor_04 Honor_05");
		honor.LabelHonor = Label("Title", honor.gameObject);

		GUIMaouPanel speech = Panel<GUIMaouPanel>("SpeechPanel", true);
		speech.MessageText = Speech("Message", speech.gameObject);
		speech.HandUI = Sprite("HandUI", speech.gameObject);
		Button("Speech", speech.gameObject, 8, 4);

		GUIShopPanel shop = Panel<GUIShopPanel>("ShopPanel", true);
		GameObject P = shop.gameObject;
		shop.textMessage = Speech("Message", P);
		shop.labelWaru = Label("Waru", P);
		shop.TenchoImage = SpriteAnim(Sprite("Tencho", P), "shop_title shop_deli");
		shop.PlayerImage = Sprite("PlayerImage", P);
		Button("ShopBack", P, 0, 2);
		// The shop keeps the buttons' exSprite components here, not the GameObjects themselves.
		shop.SelectItem = Button("SelectItem", P, 1, 2).GetComponent<exSprite>();
		shop.SelectWall = Button("SelectWall", P, 2, 2).GetComponent<exSprite>();
		shop.ItemsPanel = Obj("Items", P);
		for (int i = 0; i < 6; i++)
		{
			// Child order follows ItemType: the shop indexes its UIShopItems by the item's value.
			UIShopItem item = Button(string.Format("Item_{0:000}", i), shop.ItemsPanel, i, 3).AddComponent<UIShopItem>();
			item.ShopItemType = (ItemType)i;
			item.labelPrice = Label("Price", item.gameObject);
			item.labelCount = Label("Count", item.gameObject);
		}
		shop.WallsPanel = Obj("Walls", P);
		// The buttons are named UIWall_1 to UIWall_7 but carry Index 0 to 6.
		shop.Walls = Many(7, i => UIWall(Button("UIWall_" + (i + 1), shop.WallsPanel, i, 4), i));
		shop.WallSelected = Sprite("WallSelected", shop.WallsPanel);
		shop.ItemDetail = Obj("ItemDetail", P);
		shop.ItemDetailText = Speech("Text", shop.ItemDetail);
		shop.ItemImage = SpriteAnim(Sprite("ItemImage", shop.ItemDetail), ItemClips);
		shop.Price = Obj("Price", shop.ItemDetail);
		Button("ItemYes", shop.ItemDetail, 3, 2);
		Button("ItemNo", shop.ItemDetail, 4, 2);
		shop.WallDetail = Obj("WallDetail", P);
		shop.WallImage = SpriteAnim(Sprite("WallImage", shop.WallDetail), "UIWall_001 UIWall_002 UIWall_003");
		shop.WallDetailWaru = Obj("WallDetailWaru", shop.WallDetail);
		shop.WallDetailText = Speech("Text", shop.WallDetail);
		shop.WallDetailButtonYes = Button("WallYes", shop.WallDetail, 5, 2);
		shop.WallDetailButtonNo = Button("WallNo", shop.WallDetail, 6, 2);
		shop.PresentDetail = Obj("PresentDetail", P);
		shop.PresentImage = SpriteAnim(Sprite("PresentImage", shop.PresentDetail), ItemClips);
		shop.textPresent = Speech("Text", shop.PresentDetail);
		shop.GetWaruBlock = Obj("GetWaruBlock", P);
		Button("BackToShop", shop.GetWaruBlock, 7, 2);
		// WaruGet_1 to WaruGet_4 take columns 6 to 9 of row 3.
		for (int i = 1; i <= 4; i++) Button("WaruGet_" + i, shop.GetWaruBlock, 5 + i, 3);

		GUIOptionPanel option = Panel<GUIOptionPanel>("OptionPanel", true);
		Button("OptionBack", option.gameObject, 4, 5);
		option.buttonBGM = SpriteAnim(Button("ButtonBGM", option.gameObject, 5, 5), "SWOn SWOff");
		option.buttonSE = SpriteAnim(Button("ButtonSE", option.gameObject, 6, 5), "SWOn SWOff");
		option.buttonVibe = SpriteAnim(Button("ButtonVibe", option.gameObject, 7, 5), "SWOn SWOff");

		GUIUserStatusPanel status = Panel<GUIUserStatusPanel>("UserStatusPanel", true);
		GameObject U = status.gameObject;
		status.GaugeExp = Sprite("Gauge", U).GetComponent<exSprite>();
		status.LabelLevel = Label("Level", U);
		status.LabelExp = Label("Exp", U);
		status.LabelWaru = Label("Waru", U);
		status.LabelStr = Label("Strength", U);
		// Unlike the shop's walls, these are plain sprites without colliders, so they take no
		// touch.
		status.WallList = Many(7, i => UIWall(Sprite("Wall" + (i + 1), U), i));
		// The six count labels are named after the ItemType values 0 to 5.
		status.ItemCountList = Many(6, i => Label(((ItemType)i).ToString(), U));
		Button("UserStatusBack", U, 0, 5);
		status.StartButton = Button("ButtonStart", U, 1, 5);
		Button("ShopItem", U, 2, 5);
		Button("ShopWall", U, 3, 5);

		GUIPausePanel pause = Panel<GUIPausePanel>("PausePanel", true);
		pause.STAGE = Label("Stage", pause.gameObject);
		// OptionPanel also has a button named OptionBack. Tap can reach this one by the path
		// PausePanel/OptionBack, or by its index among the matches.
		Button("OptionBack", pause.gameObject, 0, 1);
		Button("ButtonTitle", pause.gameObject, 1, 1);
		Button("ButtonRetry", pause.gameObject, 2, 1);
		Button("ButtonShop", pause.gameObject, 3, 1);

		GUIResultPanel result = Panel<GUIResultPanel>("ResultPanel", true);
		GameObject R = result.gameObject;
		result.mAdvieMessages = advice;
		result.ClearUI = Label("Clear", R, "", "UI_CLEAR").gameObject;
		result.GameOverUI = Label("GameOver", R, "", "UI_GAMEOVER").gameObject;
		result.LabelStageName = Label("Stage", R);
		result.LabelLevel = Label("Level", R);
		// Each of the three stars gets a 0.3 s AnimateStar clip and a "*" label child.
		result.Stars = Many(3, i =>
		{
			StarUI star = Obj("Star" + (i + 1), R).AddComponent<StarUI>();
			Anim(star.gameObject, Clip("AnimateStar", 0.3f));
			Label("Star", star.gameObject, "*");
			return star;
		});
		ExpGauge gauge = result.ExpGaugeLv = Obj("ExpGauge", R).AddComponent<ExpGauge>();
		gauge.ExpBar = Sprite("ExpBar", gauge.gameObject);
		gauge.TextLevel = Label("Level", gauge.gameObject);
		gauge.TextExp = Label("Exp", gauge.gameObject);
		result.LevelUpMessage = Label("LevelUp", R, "", "UI_LEVEL_UP").gameObject;
		Anim(result.LevelUpMessage, Clip("AnimateLevelUp", 1f));
		// Counters start out showing "0", and each one's textLabel points at its own label.
		result.LabelExp = Counter("Exp", R);
		result.ExpAddition = Label("ExpBonus", R).gameObject;
		result.LabelWaru = Counter("Waru", R);
		result.LabelComboBonus = Counter("ComboBonus", R);
		result.LabelTotalWaru = Counter("TotalWaru", R);
		result.MessageText = Speech("Message", R);
		result.MessageChar = SpriteAnim(Sprite("MessageChar", R), "Normal Smile Angry maouAnim");
		result.PlayerChar = SpriteAnim(Sprite("PlayerChar", R), "Normal Smile Sad");
		result.LabelNextStage = Label("Next", R);
		result.SocialBlock = Obj("SocialBlock", R);
		Button("ButtonFaceBook", result.SocialBlock, 4, 1);
		Button("ButtonTwitter", result.SocialBlock, 5, 1);
		Button("ButtonBack", R, 6, 1);
		Button("ButtonNext", R, 9, 1);

		GUIScenarioPanel scenario = Panel<GUIScenarioPanel>("ScenarioPanel", true);
		// Chapter buttons sit right of centre: a new chapter's icon goes 170 to their left.
		scenario.ScenarioButtons = Many(5, i =>
		{
			// For i = 0 the button is ButtonScenario1, yet its label's ID is L_SCENARIO_0; the
			// button number runs one ahead of the ID. The buttons take columns 4 to 8 of row 6.
			GameObject b = Button("ButtonScenario" + (i + 1), scenario.gameObject, 4 + i, 6);
			Label("Name", b, "", "L_SCENARIO_" + i);
			return b;
		});
		scenario.PlayerButton = Sprite("Player", scenario.gameObject);
		scenario.NewIcon = newIcon;
		Button("ScenarioBack", scenario.gameObject, 0, 6);

		// The panel manager holds these eleven panels. GUIFace, the debug panel and the registered
		// prefabs below are kept outside its list.
		panels.Panels = new GUIPanel[] { basePanel, island, select, honor, speech, shop, option, status, pause, result, scenario };

		GUIFace face = Panel<GUIFace>("GUIFace", false);
		GameObject F = face.gameObject;
		face.MenuButton = Button("Menu", F, 0, 0);
		face.menuUI = Button("MenuOpen", F, 1, 0);
		face.Items = Obj("Items", F);
		// The item block slides in from the right of the screen and back out.
		Anim(face.Items, Slide("ItemsShow", 480, 0), Slide("ItemsHide", 0, 480));
		face.ItemBlock = Obj("ItemBlock", face.Items);
		// Each item button's first child is its count label.
		face.ItemCountList = Many(3, i => Label(((ItemType)i).ToString(), Button(string.Format("Item_{0:000}", i + 1), face.ItemBlock, 2 + i, 0)));
		// The item block starts at x 480, where ItemsHide ends, so it sits off screen until
		// ItemsShow slides it to 0.
		face.Items.transform.localPosition = new Vector3(480, 0, 0);
		face.startUI = Label("Start", F, "", "UI_START").gameObject;
		Anim(face.startUI, Clip("AnimateStart", 1f));
		// Once AnimateStart finishes, the helper deactivates the start label.
		face.startUI.AddComponent<AnimationHelper>().Finish = AnimationHelper.ANIMATION_FINISH.DEACTIVE;
		face.clearUI = Label("Clear", F, "", "UI_CLEAR").gameObject;
		face.clearUI.AddComponent<ClearMessage>();
		Anim(face.clearUI, Clip("AnimateClear", 1f));
		face.gameoverUI = Label("GameOver", F, "", "UI_GAMEOVER").gameObject;
		face.comboUI = Obj("Combo", F);
		Anim(face.comboUI, Clip("AnimateCombo", 0.5f), Clip("AnimateComboRetry", 0.5f));
		face.labelCombo = Label("Combo", face.comboUI);
		face.labelStrength = Label("Strength", face.comboUI);
		face.HeroName = Obj("HeroName", F);
		face.labelHeroName = Label("Name", face.HeroName);
		face.Warning = Label("Warning", F, "", "UI_WARNING").gameObject;
		// Unlike every other Anim call here, the warning plays by itself as soon as it is
		// activated. It is made inactive right after.
		Anim(face.Warning, Clip("AnimateWarning", 2f)).playAutomatically = true;
		face.Warning.AddComponent<AnimationHelper>().Finish = AnimationHelper.ANIMATION_FINISH.DEACTIVE;
		face.Warning.active = false;
		face.Arrows = Sprite("Arrows", F);

		// Kept active while hidden (slid off the screen), so its OnGUI "Debug" button stays.
		GUIDebugPanel debug = Panel<GUIDebugPanel>("GUIDebugPanel", true);
		debug.transition = GUIPanelTransition.LEFT;
		debug.MoveDeltaMode = GUIPanel.GUIMoveDeltaMode.VALUE;
		// When hidden, the debug panel slides twice as far as the menu does.
		debug.MoveDelta = 480;
		debug.DeactiveOnHide = false;
		debug.Level = Label("Level", debug.gameObject);
		debug.Waru = Label("Waru", debug.gameObject);
		debug.Exp = Label("Exp", debug.gameObject);
		string[] debugButtons = { "AddWaru1000", "AddExp100", "SetStage14", "SetStage44", "SetStage224", "Win", "Lose", "DebugBack" };
		// i % 4 gives columns 6 to 9 and i / 4 gives rows 8 and 9. For example, Win (i = 5) lands
		// at column 7, row 9.
		for (int i = 0; i < debugButtons.Length; i++) Button(debugButtons[i], debug.gameObject, 6 + i % 4, 8 + i / 4);

		// Prefabs the scripts instantiate.
		GameObject star = Label("Star", null, "*").gameObject;
		star.AddComponent<exSprite>();
		GameObject lockImage = Prefab(Label("Lock", null, "LOCKED").gameObject);
		// The star gets its exSprite before it becomes a prefab, so every copy carries one.
		Prefab(star);
		string[] worlds = { "Forest", "Cave", "Castle" };
		// The three stage-button prefabs, indexed 0 to 2 (Forest, Cave, Castle), are wired to the
		// stage groups once the data is in.
		GameObject[] stageButtons = Many(3, i =>
		{
			UIStageButton b = Button("UIStageButton" + worlds[i], null, 0, 0).AddComponent<UIStageButton>();
			b.StageNumber = Label("Number", b.gameObject);
			b.StarPrefab = star;
			b.LockImagePrefab = lockImage;
			b.StarFirstPosition = new Vector3(-12, -10, -1);
			b.StarDeltaX = 12;
			return Prefab(b.gameObject);
		});
		// Backgrounds sit at z 5, behind the panels at z 0.
		GameObject[] backgrounds = Many(3, i => Prefab(Sprite(worlds[i] + "Background", null, 0, 0, 5)));

		OpeningController opening = Curtain<OpeningController>("OpeningEvent");
		// Find relies on the child names Curtain gave, Base and CurtainFoot. Renaming either there
		// would leave these fields null.
		opening.Base = opening.transform.Find("Base").gameObject;
		opening.CurtainFoot = opening.transform.Find("CurtainFoot").gameObject;
		Anim(opening.gameObject, Clip("AnimateOpening", 1f), Clip("AnimateOpeningAfterLogo", 1f));
		opening.OpeningSpeechText = Speech("KingText", opening.gameObject);
		opening.MaouMessageText = Speech("MaouText", opening.gameObject);
		opening.PlayerAnimation = SpriteAnim(Sprite("Player", opening.gameObject), "Back");
		// Each registered object becomes a prefab first and is then stored in Resources under the
		// given name.
		Register("OpeningEvent", opening.gameObject);
		Register("ScenarioEvent", ScenarioEnd("ScenarioEvent"));
		Register("EndingEvent", ScenarioEnd("EndingEvent"));

		// The tutorial panel has no parent and sits at z -15.
		GUITutorialPanel tutorial = Obj("TutorialPanel", null, 0, 0, -15).AddComponent<GUITutorialPanel>();
		GameObject T = tutorial.gameObject;
		tutorial.Steps = new GameObject[12];
		tutorial.Steps[0] = Obj("Step0", T);
		Label("Text", tutorial.Steps[0], "", "TUTO_001");
		Button("Arrow", tutorial.Steps[0], 7, 4);
		tutorial.Steps[6] = Obj("Step6", T);
		Sprite("SpriteArea", tutorial.Steps[6]);
		tutorial.Steps[10] = Obj("Step10", T);
		Label("Text", tutorial.Steps[10], "", "TUTO_010");
		tutorial.Steps[11] = Obj("Step11", T);
		Label("Text", tutorial.Steps[11], "", "TUTO_011");
		Register("TutorialPanel", T);
		Register("TutorialBackground", Sprite("TutorialBackground", null, 0, 0, 5));
		GameObject message = Obj("StepMessage", null, 0, 40, -40);
		message.AddComponent<exSpriteBorder>();
		Label("Text", message);
		Register("StepMessage", message);
		GameObject hand = Obj("Hand", null, 0, 0, -45);
		Anim(Sprite("Finger", hand));
		Register("Hand", hand);
		GameObject border = Obj("SpriteBorder");
		border.AddComponent<exSpriteBorder>();
		Register("SpriteBorder", border);
		// The library has 40 character buttons and its back button at column 2. The help panel has
		// none, and its back button goes to column 3, so the two back buttons never share a slot.
		Register("LibraryPanel", Library("LibraryPanel", 2, 40));
		Register("HelpPanel", Library("HelpPanel", 3, 0));
		GUILibraryDetailPanel detail = Panel<GUILibraryDetailPanel>("LibraryDetailPanel", false, null);
		detail.transform.position = new Vector3(0, 0, -30);
		detail.Name = Speech("Name", detail.gameObject);
		detail.Description = Speech("Description", detail.gameObject);
		detail.EnemyBack = Obj("EnemyBack", detail.gameObject);
		Button("LibraryDetailBack", detail.gameObject, 9, 6);
		Register("LibraryDetailPanel", detail.gameObject);
		// This clip goes to Resources as is, not as a prefab.
		Resources.Register("AnimateScaleAlpha", Clip("AnimateScaleAlpha", 0.2f));

		// ApplyData comes after every object exists, so prefabs and objects created late are
		// filled too. It comes before the lines below, which read arrays the data has just
		// created.
		ApplyData();

		// The tutorial board gives tile kinds: TutorialKinds, one a cell, and a Kind for each tile a step refills.
		string tutorialPath = Path.Combine(AppContext.BaseDirectory, "Data", "PuzzleGenerator.json");
		// Without the file, both steps below are skipped.
		JObject board = File.Exists(tutorialPath) ? JObject.Parse(File.ReadAllText(tutorialPath)) : new JObject();
		// Each kind is an index into the tile prefabs; for example, 2 selects the prefab whose
		// PuzzleItemType value is 2. An index outside 0 to 5 throws.
		if (board["TutorialKinds"] != null) puzzle.TutorialItems = Array.ConvertAll(board["TutorialKinds"].ToObject<int[]>(), k => puzzle.PuzzleObjectPrefabs[k]);
		JArray sets = board["StepSets"] as JArray;
		// ApplyData has already read this same file into PuzzleGenerator, creating StepSets and
		// their TutorialItems. This loop only turns each entry's integer Kind into the matching
		// prefab.
		for (int i = 0; sets != null && i < sets.Count; i++)
			for (int j = 0; j < puzzle.StepSets[i].TutorialItems.Length; j++)
				puzzle.StepSets[i].TutorialItems[j].Item = puzzle.PuzzleObjectPrefabs[(int)sets[i]["TutorialItems"][j]["Kind"]];

		// References the data cannot hold.
		for (int i = 0; stage.StageSelectorGroups != null && i < stage.StageSelectorGroups.Length; i++)
		{
			// Group i gets stage button and background i. Only three of each exist, so a fourth
			// group in the data would throw.
			stage.StageSelectorGroups[i].StageButton = stageButtons[i];
			stage.StageSelectorGroups[i].StageBackGround = backgrounds[i];
		}
	}

	// Objects

	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		sMade.Add(go);
		// The parent is set before localPosition, so x, y and z are relative to the parent.
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Sprite(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = Obj(name, parent, x, y, z);
		go.AddComponent<exSprite>();
		return go;
	}

	/// <summary>A text label; with an ID its text comes from the string table at Start.</summary>
	static exSpriteFont Label(string name, GameObject parent, string text = "", string id = null)
	{
		// The label's text starts empty unless given. With an ID, it also gets a TextImporter
		// carrying that ID.
		exSpriteFont label = Obj(name, parent).AddComponent<exSpriteFont>();
		label.text = text;
		if (id != null) label.gameObject.AddComponent<TextImporter>().StringID = id;
		return label;
	}

	static SpeechText Speech(string name, GameObject parent) { return Label(name, parent).gameObject.AddComponent<SpeechText>(); }

	static CountupText Counter(string name, GameObject parent)
	{
		// A counter's label starts at "0", and its textLabel points at its own exSpriteFont.
		CountupText counter = Label(name, parent, "0").gameObject.AddComponent<CountupText>();
		counter.textLabel = counter.GetComponent<exSpriteFont>();
		return counter;
	}

	/// <summary>A touchable button in its own slot, one unit in front of its parent.</summary>
	static GameObject Button(string name, GameObject parent, int c, int r)
	{
		GameObject go = Sprite(name, parent);
		// The world position overrides the local one Obj set. Its z is one less than the parent's
		// world z, for example -1 under a panel at z 0.
		go.transform.position = Slot(c, r) + Vector3.forward * ((parent == null ? 0 : parent.transform.position.z) - 1);
		go.tag = "Button";
		// A 44 × 28 collider inside a 48 × 32 slot leaves a 4-unit gap between neighbouring
		// buttons.
		go.AddComponent<BoxCollider>().size = new Vector3(44, 28, 1);
		return go;
	}

	static UIWall UIWall(GameObject go, int index)
	{
		SpriteAnim(go, "UIWall_001 UIWall_002 UIWall_003");
		UIWall wall = go.AddComponent<UIWall>();
		wall.Index = index;
		return wall;
	}

	const string ItemClips = "Item_000 Item_001 Item_002 Item_003 Item_004 Item_005";

	static T Panel<T>(string name, bool hidden, GameObject parent) where T : GUIPanel
	{
		T panel = Obj(name, parent).AddComponent<T>();
		// Panels whose transition differs (the menu, the debug panel) overwrite these defaults
		// after the call returns.
		panel.InitialState = hidden ? GUIPanel.GUIPanelState.HIDE : GUIPanel.GUIPanelState.STAY_SHOW;
		panel.transition = GUIPanelTransition.NONE;
		panel.MoveSpeed = 25;
		return panel;
	}

	static T Panel<T>(string name, bool hidden) where T : GUIPanel { return Panel<T>(name, hidden, Gui); }

	static T[] Many<T>(int count, Func<int, T> make)
	{
		T[] items = new T[count];
		for (int i = 0; i < count; i++) items[i] = make(i);
		return items;
	}

	static GameObject Prefab(GameObject go)
	{
		// The object itself comes back, so it can be stored or registered in the same expression.
		Engine.MakePrefab(go);
		return go;
	}

	static void Register(string name, GameObject go) { Resources.Register(name, Prefab(go)); }

	// Animation

	static AnimationEvent Ev(float time, string method) { return new AnimationEvent { time = time, functionName = method }; }

	static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		foreach (AnimationEvent e in events) clip.AddEvent(e);
		return clip;
	}

	/// <summary>A 0.2 s clip that moves the object's x from fromX to toX.</summary>
	static AnimationClip Slide(string name, float fromX, float toX)
	{
		AnimationClip clip = Clip(name, 0.2f);
		// Linear from (0 s, fromX) to (0.2 s, toX); ItemsShow, for example, moves x from 480 to 0.
		clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, fromX, 0.2f, toX));
		return clip;
	}

	static AnimationClip Loop(string name)
	{
		AnimationClip clip = Clip(name, 1f);
		clip.wrapMode = WrapMode.Loop;
		return clip;
	}

	/// <summary>A legacy animation that plays only when told; the first clip is its default.</summary>
	static Animation Anim(GameObject go, params AnimationClip[] clips)
	{
		// An existing Animation component is reused, so repeated calls on one object add clips to
		// a single component, each stored under its clip's name.
		Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		animation.playAutomatically = false;
		foreach (AnimationClip clip in clips) animation.AddClip(clip, clip.name);
		return animation;
	}

	/// <summary>Sprite clips that stay on their last frame until another plays (they never end).</summary>
	static exSpriteAnimation SpriteAnim(GameObject go, string names)
	{
		exSpriteAnimation animation = go.GetComponent<exSpriteAnimation>() ?? go.AddComponent<exSpriteAnimation>();
		// Each space-separated name becomes a clip of length float.MaxValue, so two spaces in a
		// row would add a clip with an empty name.
		foreach (string name in names.Split(' ')) animation.AddClip(name, float.MaxValue);
		return animation;
	}

	// Prefabs

	static GameObject Tile(PuzzleItemType kind)
	{
		GameObject go = Sprite(kind.ToString(), null);
		// Tiles are 64 × 64 units and touchable. Their distort clip fires OnDistorting at the
		// start and OnDistorted at 0.2 s.
		go.AddComponent<BoxCollider>().size = new Vector3(64, 64, 1);
		Anim(go, Clip("AnimateDistort", 0.2f, Ev(0f, "OnDistorting"), Ev(0.2f, "OnDistorted")));
		PuzzleItem item = go.AddComponent<PuzzleItem>();
		item.PuzzleType = kind;
		item.EnergyItem = Sprite("Energy", go);
		Anim(item.EnergyItem);
		SpriteAnim(item.EnergyItem, "PuzzleStay PuzzleStayLarge PuzzleEmit PuzzleEmitLarge PuzzleRoulette");
		item.EnergyItem.AddComponent<TrailRenderer>().enabled = false;
		item.SpellItem = Sprite("Spell", go);
		Anim(item.SpellItem);
		item.EffectParticle = Obj("Particle", go);
		return Prefab(go);
	}

	static GameObject Wall(string name)
	{
		GameObject go = Sprite(name, null);
		go.AddComponent<WallController>();
		// Only Dead has a real length: it fires OnDeadFinished at its end, 0.5 s.
		SpriteAnim(go, "State001 Damage001 Damage002").AddClip("Dead", 0.5f, Ev(0.5f, "OnDeadFinished"));
		return Prefab(go);
	}

	static GameObject Enemy(string name, GameObject heal, GameObject bullet)
	{
		GameObject go = Sprite(name, null);
		EnemyController enemy = go.AddComponent<EnemyController>();
		enemy.MagicHealPrefab = heal;
		// Only enemies whose names start with MAGE carry the bullet prefab.
		enemy.MagicBulletPrefab = name.StartsWith("MAGE") ? bullet : null;
		Anim(go, Clip("Stay", 1f), Clip("Walk", 0.3f), Clip("Attack", 0.3f), Clip("Damage", 0.2f), Clip("Death", 0.4f));
		return Prefab(go);
	}

	/// <summary>A full-screen event (opening, chapter end): its curtain takes every touch.</summary>
	static T Curtain<T>(string name) where T : GUIPanel
	{
		// A curtain has no parent and sits at z -100. Its Base collider spans 480 × 800.
		T panel = Panel<T>(name, false, null);
		panel.transform.position = new Vector3(0, 0, -100);
		Sprite("Base", panel.gameObject).AddComponent<BoxCollider>().size = new Vector3(480, 800, 1);
		Sprite("CurtainFoot", panel.gameObject);
		return panel;
	}

	static GameObject ScenarioEnd(string name)
	{
		ScenarioEndController end = Curtain<ScenarioEndController>(name);
		end.Base = end.transform.Find("Base").gameObject;
		end.CurtainFoot = end.transform.Find("CurtainFoot").gameObject;
		end.MaouMessageText = Speech("MaouText", end.gameObject);
		end.PlayerAnimation = SpriteAnim(Sprite("Player", end.gameObject), "Back");
		return end.gameObject;
	}

	/// <summary>The character library (buttons made from prefabs, three a row) or, with none, the help pages.</summary>
	static GameObject Library(string name, int backColumn, int characters)
	{
		GUILibraryPanel library = Panel<GUILibraryPanel>(name, false, null);
		library.transform.position = new Vector3(0, 0, -20);
		library.ScrollDetect = true;
		library.ScrollView = Obj("ScrollView", library.gameObject).AddComponent<exSoftClip>();
		library.ScrollViewContent = Obj("Content", library.ScrollView.gameObject);
		library.StartPosition = Slot(3, 8);
		library.DeltaPosition = new Vector2(48, 32);
		// The help panel (0 characters) creates no buttons and gets six pages instead.
		library.CreateButtons = characters > 0;
		library.CharacterButtonList = Many(characters, i =>
		{
			GameObject b = Button("CharacterButton_" + i, null, 0, 0);
			SpriteAnim(Sprite("Image", b), "Stay");
			return Prefab(b);
		});
		library.newButton = Prefab(Label("New", null, "NEW").gameObject);
		library.newButtonPosition = new Vector3(0, 8, -1);
		library.CharcterDisableMessage = Label("Locked", library.gameObject, "", "UI_LIBRARY_LOCKED").gameObject;
		// The concatenation gives HELP_001 to HELP_006.
		for (int i = 1; i <= 6 && characters == 0; i++) Label("Page" + i, library.ScrollViewContent, "", "HELP_00" + i);
		Button("LibraryBack", library.gameObject, backColumn, 6);
		return library.gameObject;
	}

	// Data

	/// <summary>Data/GameString.txt: "ID<TAB>text" lines, \n for a line break; # and blank lines skipped.</summary>
	static GameString.String[] ReadStrings()
	{
		List<GameString.String> strings = new List<GameString.String>();
		string path = Path.Combine(AppContext.BaseDirectory, "Data", "GameString.txt");
		// A missing file leaves the string table empty.
		if (!File.Exists(path)) return strings.ToArray();
		foreach (string line in File.ReadAllLines(path))
		{
			int tab = line.IndexOf('\t');
			// A line starting with # is skipped even if it has a tab. A line with no tab is
			// skipped too.
			if (line.Trim().Length == 0 || line.StartsWith("#") || tab < 0) continue;
			// Only the first tab splits the line, so later tabs stay in the text. For example,
			// "A<TAB>B\nC" gives ID A and the text B, a line break, then C.
			strings.Add(new GameString.String { ID = line.Substring(0, tab), Strings = new[] { line.Substring(tab + 1).Replace("\\n", "\n") } });
		}
		return strings.ToArray();
	}

	/// <summary>
	/// Data/TYPE.json fills every TYPE component in the scene and its prefabs, Data/TYPE.NAME.json
	/// only the one on the object named NAME.
	/// </summary>
	static void ApplyData()
	{
		string folder = Path.Combine(AppContext.BaseDirectory, "Data");
		// With Replace, Json.NET builds new lists, arrays and objects from the JSON instead of
		// adding to the ones already in the fields.
		JsonSerializerSettings settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
		// The cache keeps each file's text, or null when the file is missing, so the disk is
		// checked once per file name.
		Dictionary<string, string> files = new Dictionary<string, string>();
		foreach (GameObject go in sMade)
		{
			foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
			{
				// The type-wide file comes first and the per-name file second, so the named one
				// wins where both set a field. The name used is the object's name as created, so
				// every object of that type and name gets it.
				foreach (string file in new[] { script.GetType().Name + ".json", script.GetType().Name + "." + go.name + ".json" })
				{
					string json;
					if (!files.TryGetValue(file, out json))
					{
						string path = Path.Combine(folder, file);
						files[file] = json = File.Exists(path) ? File.ReadAllText(path) : null;
					}
					// Files that do not exist are skipped and leave the component as Build set it.
					if (json != null) JsonConvert.PopulateObject(json, script, settings);
				}
			}
		}
	}
}
