/*
 * Keeps the player's saved progress as a scene singleton that other code reaches through static
 * helpers on sInstance: currency and experience totals, per-stage star ratings, item counts, wall
 * levels, flags and settings. Stage play adds to the Stage* fields, and CalcStageFinished adds
 * those to the totals and writes them out through SaveGame. LoadGame reads the same PlayerPrefs
 * keys back at Start. Level and strength are worked out on demand from the running sums of the
 * LevelController's ExpList. Awake must run before any static helper is used. Start needs
 * GameManager.sInstance to exist, because LoadGame writes into it.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour {


    /// <summary>
    /// Each member's ToString() is the PlayerPrefs key it is stored under, so renaming a member
    /// leaves data saved under the old name unread.
    /// </summary>
    public enum GameKeys : int {
        Level,
        Waru,
        Exp,
        StageStar,
        StageUnlock,
        WallLevel,
        Items,
        SettingSE,
        SettingBGM,
        SettingVibe,
        Tutorial,
        Advertisement,
        ScenarioSelected,
        DailyPresent,
        BootTime,
        ShowTurnMessage,
        ShowPotion,
        LibraryFlags,
        ScenarioFlags
    }

    /// <summary>
    /// Set in Awake; every static helper dereferences it, so calling them before this component has
    /// awoken throws NullReferenceException.
    /// </summary>
    public static PlayerController sInstance;

    public int Level;

    public int Waru;
    public int Exp;
    public float Strength;

    /// <summary>
    /// Per-stage totals, zeroed by StageReset and added to the saved totals by CalcStageFinished.
    /// </summary>
    public int StageWaru;
    public int StageExp;
    public int StageComboCount;

    /// <summary>
    /// GetCurrentLevel sets Strength to the level index times this step, e.g. level 4 gives 0.2.
    /// </summary>
    public float StrengthDelta = 0.05f;

    /// <summary>
    /// Flat table of MAX_STAGE_COUNT * MAX_SCENARIO_COUNT = 225 ratings, where 0 means not cleared,
    /// laid out as scenario * 45 + stage; GetLastStageInScenario, GetAvailableScenario and
    /// IsStageLock depend on this layout.
    /// </summary>
    public int[] StageStar = new int[MAX_STAGE_COUNT * MAX_SCENARIO_COUNT];
    /// <summary>
    /// Indexed by the integer value of ItemType; AddItem, LoadGame and ShopReceiver treat slot 3 as
    /// the crystal count that sets ExpCoefficient.
    /// </summary>
    public int[] ItemCount = new int[6];

    public exSpriteFont Stage;

    public EnemyGenerator EnemyGenerator;
    public StageController StageController;
    public PuzzleGenerator PuzzleGenerator;
    public WallGenerator WallGenerator;

    public WaveController WaveController;
    private LevelController mLevelController;

    /// <summary>
    /// UpgradeWall and IsUpgradable stop at this level.
    /// </summary>
    public static int WALL_MAX_LEVEL = 2;
    public static int WORLD_STAGE_COUNT = 15;
    public static int MAX_STAGE_COUNT = 45;
    public static int MAX_SCENARIO_COUNT = 5;


    /// <summary>
    /// LoadGame replaces this whole array with whatever length was saved.
    /// </summary>
    int[] mWallLevels = new int[7];

    public bool SettingVibe;
    public bool SettingSE = true;
    public bool SettingBGM = true;

    public int ResultStar;

    /// <summary>
    /// Set from the crystal count in slot 3: 1 for none, 1.5 for one, 2 for two or more.
    /// </summary>
    public float ExpCoefficient = 1;
    /// <summary>
    /// The bonus part of StageExp that comes from ExpCoefficient, kept apart from the base gain;
    /// StageReset zeroes it.
    /// </summary>
    public int StageExpAddition;

    public int[] LibraryFlags = new int[40];
    public int[] ScenarioFlags = new int[MAX_SCENARIO_COUNT - 1];

    /// <summary>
    /// Loaded from PlayerPrefs; Start calls DisableAdvertisement when this or
    /// Property.UnAdvertisment is true.
    /// </summary>
    public bool Advertisement;
    public GameObject[] AdvertisementOffsetObjects;
    DateTime mUseTime;


    void Awake()
    {
        sInstance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Every level and experience query below reads ExpList through this reference, so those
        // queries fail if called before Start.
        mLevelController = GetComponent<LevelController>();

    
        // Loading comes first so the star and advertisement checks below see saved values.
        LoadGame();

        if (!Property.skipOP)
        {
            GameManager.sInstance.StartOpeningEvent();
        }

        // Debug switch: gives all 225 stages 3 stars and redraws the island panel; the next
        // SaveGame persists them.
        if (Property.StartAll)
        {
            for (int i = 0; i < StageStar.Length; i++)
            {
                StageStar[i] = 3;
            }
            GUIPanelManager.GetPanel("IslandPanel").GetComponent<GUIIslandPanel>().Refresh();
        }

        if (Advertisement || Property.UnAdvertisment)
        {
            DisableAdvertisement();
        }
    }

    /// <summary>
    /// Moves the play area to fixed heights: the enemies' parent to y 185 and the generator to
    /// local y 264, walls to y -60 and the puzzle to y -103. These positions are absolute and land
    /// the same on every call, while the first offset object moves relative to where it is, 62
    /// units further down per call, and must exist in the array.
    /// </summary>
    public void DisableAdvertisement()
    {
        EnemyGenerator.transform.parent.position = new Vector3(EnemyGenerator.transform.parent.position.x, 185, EnemyGenerator.transform.parent.position.z);
        EnemyGenerator.transform.localPosition = new Vector3(EnemyGenerator.transform.localPosition.x, 264, EnemyGenerator.transform.localPosition.z);
        WallGenerator.transform.position = new Vector3(WallGenerator.transform.position.x, -60, WallGenerator.transform.position.z);
        PuzzleGenerator.transform.position = new Vector3(PuzzleGenerator.transform.position.x, -103, PuzzleGenerator.transform.position.z);
        AdvertisementOffsetObjects[0].transform.position += Vector3.down * 62;
    }

    /// <summary>
    /// Looks up the current stage in StageController.stageList by its Stage index.
    /// </summary>
    public static int GetStagePuzzleCount()
    {
        int StageIndex = sInstance.StageController.Stage;
        return sInstance.StageController.stageList[StageIndex].PuzzleCount;
    }

    public static void AddStageWaru(int iWaru)
    {
        sInstance.StageWaru += iWaru;
    }

    /// <summary>
    /// Adds the base amount, then adds the bonus floor(iExp * (ExpCoefficient - 1)) to both
    /// StageExp and StageExpAddition; e.g. iExp 15 at coefficient 1.5 adds 15 + 7 = 22, with 7
    /// recorded as bonus.
    /// </summary>
    public static void AddStageExp(int iExp)
    {
        sInstance.StageExp += iExp;

        if (sInstance.ExpCoefficient > 1)
        {
            // the part of bonus
            int ExpDiff = (int) Math.Floor(iExp * (sInstance.ExpCoefficient - 1));
            sInstance.StageExpAddition += ExpDiff;
            sInstance.StageExp += ExpDiff;
        }
    }


    public static void AddWaru(int iWaru)
    {
        sInstance.Waru += iWaru;
    }

    public static void AddExp(int iExp)
    {
        sInstance.Exp += iExp;
    }

    public static int GetWaru()
    {
        return sInstance.Waru;
    }

    /// <summary>
    /// Keeps the highest combo of the stage; lower values are ignored.
    /// </summary>
    public static void SetComboCount(int iCombo)
    {
        if (iCombo > sInstance.StageComboCount)
        {
            sInstance.StageComboCount = iCombo;
        }
    }

    public static int GetTotalStar()
    {
        int Answer = 0;
        foreach (int i in sInstance.StageStar)
        {
            Answer += i;
        }
        return Answer;
    }

    /// <summary>
    /// Fraction of the 675 possible stars (225 stages × 3); e.g. 135 stars gives 0.2.
    /// </summary>
    public static float GetTotalStarRate()
    {
        return GetTotalStar() * 1.0f / (MAX_STAGE_COUNT * MAX_SCENARIO_COUNT * 3);
    }

    public static int GetExp()
    {
        return sInstance.Exp;
    }

    /// <summary>
    /// Clears only the per-stage totals; the saved totals are untouched.
    /// </summary>
    public static void StageReset()
    {
        sInstance.StageWaru = 0;
        sInstance.StageExp = 0;
        sInstance.StageExpAddition = 0;
        sInstance.StageComboCount = 0;
    }

    /// <summary>
    /// Persisted under the DailyPresent key by SetDailyPresentFlag.
    /// </summary>
    private static bool sIsDailyPresentEnable = false;

    public static bool GetDailyPresentFlag()
    {
        return sIsDailyPresentEnable;
    }

    public static void SetDailyPresentFlag(bool flag)
    {
        sIsDailyPresentEnable = flag;
        PlayerPrefs.SetInt(GameKeys.DailyPresent.ToString(), sIsDailyPresentEnable ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// With no native boot time (MinValue), the flag simply follows whether native time was
    /// received. Otherwise the first recorded boot turns the flag on and stores the time. A later
    /// boot turns it on and stores the new time only when its day, month or year is greater than
    /// the stored one, so a restart on the same day keeps the stored flag.
    /// </summary>
    public static void LoadDailyPresentStatus()
    {
        // initialize
        sIsDailyPresentEnable = (PlayerPrefs.GetInt(GameKeys.DailyPresent.ToString(), 1) == 1 );

        DateTime AppBootTime = Native.GetApplicationBootTime();

        if(AppBootTime == DateTime.MinValue) {
            if (Native.IsNativeTimeReceived())
            {
                sIsDailyPresentEnable = true;
            }
            else
            {
                sIsDailyPresentEnable = false;
            }
        }
        else {
            string str = PlayerPrefs.GetString(GameKeys.BootTime.ToString(), string.Empty);
            if (str.Equals(string.Empty))
            {
                // Initialize
                sIsDailyPresentEnable = true;
                PlayerPrefs.SetString(GameKeys.BootTime.ToString(), AppBootTime.ToString());

            }
            else
            {
                // DateTime.Parse uses the current culture, the same one the ToString that wrote
                // this value used.
                DateTime oldTime = DateTime.Parse(str);
                TimeSpan ts = AppBootTime - oldTime;
                // Each part is compared on its own, e.g. stored 31 Jan against now 1 Feb passes
                // through the Month test even though Day went down.
                if (AppBootTime.Day > oldTime.Day || AppBootTime.Month > oldTime.Month || AppBootTime.Year > oldTime.Year)
                {
                    sIsDailyPresentEnable = true;
                    PlayerPrefs.SetString(GameKeys.BootTime.ToString(), AppBootTime.ToString());
                    PlayerPrefs.SetInt(GameKeys.DailyPresent.ToString(), 1);
                }
            }
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Arrays are stored as comma-separated strings that LoadGame splits back into ints. Tutorial
    /// and ShowTurnMessage are always written as 0, so after any save both load as false.
    /// </summary>
    public void SaveGame()
    {
        PlayerPrefs.SetInt(GameKeys.Waru.ToString(), Waru);
        PlayerPrefs.SetInt(GameKeys.Exp.ToString(), Exp);
        PlayerPrefs.SetInt(GameKeys.Level.ToString(), Level);
        PlayerPrefs.SetString(GameKeys.StageStar.ToString(),
            string.Join(",", StageStar.ToList().ConvertAll(i => Convert.ToString(i)).ToArray()));
        PlayerPrefs.SetString(GameKeys.WallLevel.ToString(),
            string.Join(",", mWallLevels.ToList().ConvertAll(i => Convert.ToString(i)).ToArray()));
        PlayerPrefs.SetString(GameKeys.Items.ToString(),
            string.Join(",", ItemCount.ToList().ConvertAll(i => Convert.ToString(i)).ToArray()));

        PlayerPrefs.SetString(GameKeys.LibraryFlags.ToString(),
            string.Join(",", LibraryFlags.ToList().ConvertAll(i => Convert.ToString(i)).ToArray()));
        
        PlayerPrefs.SetString(GameKeys.ScenarioFlags.ToString(),
            string.Join(",", ScenarioFlags.ToList().ConvertAll(i => Convert.ToString(i)).ToArray()));
      

        PlayerPrefs.SetInt(GameKeys.SettingBGM.ToString(), SettingBGM ? 1 : 0);
        PlayerPrefs.SetInt(GameKeys.SettingSE.ToString(), SettingSE ? 1 : 0);
        PlayerPrefs.SetInt(GameKeys.SettingVibe.ToString(), SettingVibe ? 1 : 0);
        PlayerPrefs.SetInt(GameKeys.Tutorial.ToString(), 0);
        PlayerPrefs.SetInt(GameKeys.Advertisement.ToString(), Advertisement ? 1 : 0);
        PlayerPrefs.SetInt(GameKeys.ScenarioSelected.ToString(), GameManager.CurrentScenario);
        PlayerPrefs.SetInt(GameKeys.SettingVibe.ToString(), SettingVibe ? 1 : 0);

        PlayerPrefs.SetInt(GameKeys.ShowTurnMessage.ToString(),0);
        PlayerPrefs.SetInt(GameKeys.ShowPotion.ToString(), GameManager.sInstance.ShowPotion ? 1 : 0);


        // Flushes PlayerPrefs to storage so the values survive an unexpected exit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Values missing from storage fall back to the defaults given here. Each array is parsed in
    /// its own try block, so an empty or malformed string leaves just that array at its field
    /// initializer while the others still load. Splitting an empty string yields one empty element,
    /// which int.Parse rejects.
    /// </summary>
    public void LoadGame()
    {
        // Debug switch: wipes all saved data first, so every value below takes its default.
        if (Property.Reset)
        {
            Debug.Log("LoadGame");
            // Debug Reset
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }


            Waru = PlayerPrefs.GetInt(GameKeys.Waru.ToString(), 0);
            Exp = PlayerPrefs.GetInt(GameKeys.Exp.ToString(), 0);
            Level = PlayerPrefs.GetInt(GameKeys.Level.ToString(), 0);

            try {
            // Copied into the existing 225-slot array one element at a time instead of replacing
            // it; a longer saved list throws at index 225, and the elements already copied stay.
            int[] StarArray = PlayerPrefs.GetString(GameKeys.StageStar.ToString(), string.Empty).Split(',').ToList().ConvertAll(s=>int.Parse(s)).ToArray();
            int i = 0;
            foreach (int k in StarArray) 
            {
                StageStar[i] = k;
                i++;
            }
            }
            catch {}

            try {
            int[] vArray =
            PlayerPrefs.GetString(GameKeys.Items.ToString(), string.Empty).Split(',').ToList().ConvertAll(s=>int.Parse(s)).ToArray();
            // Unlike the stars, the parsed array replaces ItemCount outright; slot 3 then sets
            // ExpCoefficient exactly as AddItem does.
            ItemCount = vArray;


            if (vArray[3] == 1)
            {
                ExpCoefficient = 1.5f;
            }
            else if (vArray[3] > 1)
            {
                ExpCoefficient = 2f;
            }
            else if (ItemCount[3] < 1)
            {
                ExpCoefficient = 1f;
            }
            }
            catch {}

            try {
            int[] wallArray =
            PlayerPrefs.GetString(GameKeys.WallLevel.ToString(), string.Empty).Split(',').ToList().ConvertAll(s=>int.Parse(s)).ToArray();
            mWallLevels = wallArray;

            }
            catch {}

            try {
            int[] libraryArray =
            PlayerPrefs.GetString(GameKeys.LibraryFlags.ToString(), string.Empty).Split(',').ToList().ConvertAll(s=>int.Parse(s)).ToArray();
            LibraryFlags = libraryArray;
            }
            catch {}

            
            try {
            int[] scenarioArray =
            PlayerPrefs.GetString(GameKeys.ScenarioFlags.ToString(), string.Empty).Split(',').ToList().ConvertAll(s=>int.Parse(s)).ToArray();
            ScenarioFlags = scenarioArray;
            }
            catch {}


            // Sound settings default to on and vibration to off when they were never saved.
            SettingBGM = PlayerPrefs.GetInt(GameKeys.SettingBGM.ToString(), 1) == 1 ? true : false;
            SettingSE = PlayerPrefs.GetInt(GameKeys.SettingSE.ToString(), 1) == 1 ? true : false;
            SettingVibe = PlayerPrefs.GetInt(GameKeys.SettingVibe.ToString(), 0) == 1 ? true : false;

            // Tutorial defaults to true when nothing has been saved yet.
            GameManager.sInstance.Tutorial = PlayerPrefs.GetInt(GameKeys.Tutorial.ToString(), 1) == 1 ? true : false;
            Advertisement = PlayerPrefs.GetInt(GameKeys.Advertisement.ToString(), 0) == 1 ? true : false;
            // Static scenario index shared with GameManager; SaveGame writes it back.
            GameManager.CurrentScenario = PlayerPrefs.GetInt(GameKeys.ScenarioSelected.ToString(), 0);


            // Display
             GameManager.sInstance.ShowTurnMessage = 
            PlayerPrefs.GetInt(GameKeys.ShowTurnMessage.ToString(),1) == 1 ? true : false;
             GameManager.sInstance.ShowPotion = 
            PlayerPrefs.GetInt(GameKeys.ShowPotion.ToString(),1) == 1 ? true : false;

            Debug.Log(GameManager.sInstance.ShowTurnMessage);

    }

    /// <summary>
    /// For CRISTAL the coefficient is worked out again from slot 3: a count of 1 gives 1.5, 2 or
    /// more gives 2, and anything below 1 gives 1.
    /// </summary>
    public void AddItem(ItemType aItemType, int count)
    {
        ItemCount[(int) aItemType] += count;

        if (aItemType == ItemType.CRISTAL)
        {
            if (ItemCount[3] == 1)
            {
                ExpCoefficient = 1.5f;
            }
            else if (ItemCount[3] > 1)
            {
                ExpCoefficient = 2f;
            }
            else if (ItemCount[3] < 1)
            {
                ExpCoefficient = 1f;
            }
        }
    }


    /// <summary>
    /// Treats ExpList as steps with a running sum: the level is the first index whose running sum
    /// is above Exp. E.g. with ExpList {10, 20, 30} and Exp 25, the sums are 10 and then 30, so the
    /// level is 1. Sets Level and Strength as side effects. Past the last step it returns
    /// ExpList.Length and leaves Level unchanged.
    /// </summary>
    public int GetCurrentLevel()
    {
        int Cnt = 0;
        int ExpSum = 0;
        foreach (int Exp in mLevelController.ExpList)
        {
            ExpSum += Exp;
            Strength = Cnt * StrengthDelta;

            if (this.Exp < ExpSum)
            {
                Level = Cnt;
                return Cnt;
            }
            Cnt++;
        }
        return mLevelController.ExpList.Length;
    }
    /// <summary>
    /// Same walk over ExpList for any amount, without touching Level or Strength.
    /// </summary>
    public int GetLevelByExp(int iExp)
    {
        int Cnt = 0;
        int ExpSum = 0;
        foreach (int Exp in mLevelController.ExpList)
        {
            ExpSum += Exp;

            if (iExp < ExpSum)
            {
                return Cnt;
            }
            Cnt++;
        }
        return mLevelController.ExpList.Length;
    }

    /// <summary>
    /// Experience earned inside the current level: Exp minus the steps already passed. With ExpList
    /// {10, 20, 30} and Exp 25, level 1 subtracts 10 and returns 15. At the top level all steps are
    /// subtracted, and the result is held to the last entry so it never exceeds it.
    /// </summary>
    public int GetCurrentExpToNextLevel()
    {
        int Level = GetCurrentLevel();
        int ExpSum = 0;

        int Cnt = 0;
        foreach (int Exp in mLevelController.ExpList)
        {
            // At level 0 no threshold has been passed, so nothing is subtracted.
            if (Level == 0)
            {
                break;
            }
            ExpSum += Exp;
            if (Cnt == Level - 1)
            {
                break;
            }
            Cnt++;
        }

        Debug.Log(Cnt + ":::" + mLevelController.ExpList.Length);
        if (Cnt + 1 == mLevelController.ExpList.Length)
        {
            if (Exp - ExpSum > mLevelController.ExpList[Cnt])
            {
                return mLevelController.ExpList[Cnt];
            }
        }
        return Exp - ExpSum;
    }

    /// <summary>
    /// Same as GetCurrentExpToNextLevel for a given amount, but with no limit at the top level, so
    /// past the last step the result keeps growing.
    /// </summary>
    public int GetCurrentExpToNextLevelByExp(int iExp)
    {
        int Level = GetLevelByExp(iExp);
        int ExpSum = 0;

        int Cnt = 0;
        foreach (int Exp in mLevelController.ExpList)
        {
            // At level 0 no threshold has been passed, so nothing is subtracted.
            if (Level == 0)
            {
                break;
            }
            ExpSum += Exp;
            if (Cnt == Level - 1)
            {
                break;
            }
            Cnt++;
        }

        return iExp - ExpSum;
    }

    /// <summary>
    /// Runs on both victory and game over, so a lost stage keeps its gains too; it saves right away
    /// and does not call StageReset.
    /// </summary>
    public void CalcStageFinished()
    {
        Exp += StageExp;
        Waru += StageWaru;
        SaveGame();
    }
    
    /// <summary>
    /// Size of the current level's step; at or past the top it repeats the last entry.
    /// </summary>
    public float GetNextLevelExp()
    {
        int Level = GetCurrentLevel();
        if (Level >= mLevelController.ExpList.Length)
        {
            return mLevelController.ExpList[mLevelController.ExpList.Length - 1];
        }
        else
        {
            return mLevelController.ExpList[Level];
        }
    }

    public float GetNextLevelExpByExp(int iExp)
    {
        int Level = GetLevelByExp(iExp);
        if (Level >= mLevelController.ExpList.Length)
        {
            return mLevelController.ExpList[mLevelController.ExpList.Length - 1];
        }
        else
        {
            return mLevelController.ExpList[Level];
        }
    }

    /// <summary>
    /// Same lookup that also reports through isMax whether the top level is reached.
    /// </summary>
    public float GetNextLevelExpByExp(int iExp, ref bool isMax)
    {
        int Level = GetLevelByExp(iExp);
        if (Level >= mLevelController.ExpList.Length)
        {
            isMax = true;
            return mLevelController.ExpList[mLevelController.ExpList.Length - 1];
        }
        else
        {
            isMax = false;
            return mLevelController.ExpList[Level];
        }
    }

    /// <summary>
    /// 1.0 plus 0.1 per level, e.g. level 5 gives 1.5; the Strength field is set separately.
    /// </summary>
    public float GetCurrentStrength()
    {
        int Level = GetCurrentLevel();
        return 1.0f + (Level * 0.1f);
    }

    /// <summary>
    /// Raises one wall a level, stopping at WALL_MAX_LEVEL; no Waru is taken here.
    /// </summary>
    public void UpgradeWall(int Index)
    {
        if (mWallLevels[Index] < WALL_MAX_LEVEL)
        {
            mWallLevels[Index]++;
        }
    }

    public int GetWallLevel(int Index)
    {
        return mWallLevels[Index];
    }

    public bool IsUpgradable(int Index)
    {
        if (mWallLevels[Index] < WALL_MAX_LEVEL)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Base price of the target level plus PriceDelta for each wall already at or above that level,
    /// e.g. Price 100, PriceDelta 50 and two such walls gives 200. WallItems starts at level 1, so
    /// TargetLevel must be at least 1.
    /// </summary>
    public int GetWallPrice(int TargetLevel, int Index)
    {
        int NotAchieved = 0;
        foreach (int i in mWallLevels)
        {
            if (i >= TargetLevel)
            {
                NotAchieved += 1;
            }
        }
        return ShopItems.WallItems[TargetLevel - 1].Price + ShopItems.WallItems[TargetLevel - 1].PriceDelta * NotAchieved;
    }

    public void OnApplicationPause()
    {
    }


    public void OnApplicationResume()
    {
    }

    public int GetStageStar(int iStage)
    {
        return StageStar[iStage];
    }


    /// <summary>
    /// Index of the first stage with no star across all scenarios, counted from the start; 225 when
    /// every stage is cleared.
    /// </summary>
    public int GetLastStage()
    {
        int Answer = 0;
        foreach (int Star in PlayerController.sInstance.StageStar)
        {
            if (Star == 0)
            {
                break;
            }
            Answer++;
        }
        return Answer;
    }

    /// <summary>
    /// Turns that overall index into one for the current scenario by subtracting scenario × 45; the
    /// result can be negative or above 45 when progress lies in another scenario.
    /// </summary>
    public int GetLastStageInScenario()
    {
        int LastStage = PlayerController.sInstance.GetLastStage();
        LastStage -= GameManager.CurrentScenario * MAX_STAGE_COUNT;
        return LastStage;
    }

    /// <summary>
    /// True once the last of the 225 stages has any star.
    /// </summary>
    public bool IsAllClearGame()
    {
        if (StageStar[StageStar.Length - 1] > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Indexes 44, 89, 134 and 179 are the last stages of scenarios 0 to 3; each later check
    /// overwrites the one before, so the highest cleared scenario wins.
    /// </summary>
    public int GetAvailableScenario()
    {
        int Answer = 0;
        if (StageStar[44] > 0)
        {
            Answer = 1;
        }
        if (StageStar[89] > 0)
        {
            Answer = 2;
        }
        if (StageStar[134] > 0)
        {
            Answer = 3;
        }
        if (StageStar[179] > 0)
        {
            Answer = 4;
        }

        return Answer;
    }

    /// <summary>
    /// Worlds are 15 stages each: world 0 is always open, world 1 opens once the relative index is
    /// above 14, world 2 once it is above 29, and any other index stays closed.
    /// </summary>
    public bool LockIsOpen(int WorldIndex)
    {
        int LastStage = PlayerController.sInstance.GetLastStageInScenario();
        if (WorldIndex == 0)
        {
            return true;
        }
        else if (LastStage > 14 && WorldIndex == 1)
        {
            return true;
        }
        else if (LastStage > 29 && WorldIndex == 2)
        {
            return true;
        }
        return false;
    }

    public void OnVictory()
    {
        GUIFace.HideClear();

        float TotalHP = 0;
        float RestHP = 0;
        foreach (WallController aController in WallGenerator.WallControllerList)
        {
            TotalHP += aController.MaxHP;
            RestHP += aController.CurrentHP;
        }
        // Remaining HP over maximum HP across all walls; above 0.85 earns 3 stars, above 0.70
        // earns 2, otherwise 1. E.g. 80 of 100 gives 0.8, so 2 stars. An empty wall list gives 0/0
        // = NaN, which fails both tests and earns 1.
        float HpRatio = RestHP/TotalHP;

        // Decided before any stars are written, since writing them first would make every win look
        // like a repeat.
        bool FirstWin = true;

        if (StageStar[StageController.Stage] > 0)
        {
            FirstWin = false;
        }

        // Tutorial wins write no stars and leave ResultStar at its previous value.
        if (!GameManager.sInstance.Tutorial)
        {
            if (HpRatio > 0.85f)
            {
                ResultStar = 3;
                // Only raises the stored rating, so a worse replay never lowers it.
                if (StageStar[StageController.Stage] < ResultStar)
                {
                    StageStar[StageController.Stage] = ResultStar;
                }
            }
            else if (HpRatio > 0.70f)
            {
                ResultStar = 2;
                if (StageStar[StageController.Stage] < ResultStar)
                {
                    StageStar[StageController.Stage] = ResultStar;
                }
            }
            else
            {
                ResultStar = 1;
                if (StageStar[StageController.Stage] < ResultStar)
                {
                    StageStar[StageController.Stage] = ResultStar;
                }
            }
        }
        GUIPanelManager.GetPanel("PausePanel").Hide();

        if (FirstWin)
        {
            // Only the first clear of stage index 6 starts the delayed coroutine below.
            if (StageController.Stage == 6)
            {
                StartCoroutine(goReview());
            }
            GUIPanelManager.GetPanel("IslandPanel").GetComponent<GUIIslandPanel>().SetEvent();

            if (!GameManager.sInstance.Tutorial)
            {
                GUIStageSelectorPanel aStageSelectPanel = (GUIStageSelectorPanel)GUIPanelManager.GetPanel("StageSelectPanel");
                aStageSelectPanel.NewStageIndex = GameManager.CurrentStage + 1;
            }
        }
        // Adds the gains and saves before GameManager switches state.
        CalcStageFinished();
        GameManager.ToVictory();

       
        PuzzleGenerator.Victory();
    }    
/// <summary>
/// Waits five seconds of scaled game time, then makes one native call.
/// </summary>
private IEnumerator goReview ()
    {
        yield return new WaitForSeconds(5.0f);
        
        Native.goReview();
    }
    /// <summary>
    /// A stage is open when it is index 0 or the one before it has a star; e.g. stage 45, the first
    /// of scenario 1, opens once stage 44 is cleared.
    /// </summary>
    public bool IsStageLock(int iStage)
    {
        if (iStage == 0)
        {
            return false;
        }
        if (StageStar[iStage - 1] > 0)
        {
            return false;
        }
        return true;
    }

    public void OnGameOver()
    {
        // Reports the loss with the stage number in the page path before adding the gains.
        Native.TrackPageView("/Lose/" + GameManager.CurrentStage);
        CalcStageFinished();
        GameManager.ToGameOver();
    }
}

/// <summary>
/// Serializable record of one stage's state.
/// </summary>
[Serializable]
public class StageStateSet
{
    public int World;
    public int Stage;
    public bool Cleared;
    public int Star;
}

/// <summary>
/// Serializable pair of experience and level.
/// </summary>
[Serializable]
public class PlayerLevelSet
{
    public int Exp;
    public int Level;
}
