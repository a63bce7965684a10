/*
 * Runs a match puzzle on a Width-by-Height board stored row-major in PlaceObjects, where cell (x,
 * y) is index y * Width + x. Start fills the board with weighted random tiles or tutorial tiles.
 * DetectContinuous then tags same-type lines of at least Continuous tiles, and 2x2 squares, with
 * shared group codes. Update turns touch or mouse input into taps, drags and item use. A tap on a
 * tagged tile calls EmitContinuous, which emits the group and queues whole columns in mAutoEmits;
 * while idle, Update re-emits queued matches every half second, counting combos in
 * mChainGroupCodes, and each round ends with TopToBlocks refilling columns and DetectContinuous
 * running again. Dragging a STAY tile previews a swap with a neighbour through MoveSibling and
 * ResetSibling, release commits it with ReplacePuzzleObject, and a step-driven tutorial limits
 * which tiles keep enabled colliders.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PuzzleGenerator : MonoBehaviour
{
    /// <summary>
    /// Invoked from Update after a drag ends in a successful swap, before the stage index advances
    /// and matches are re-detected.
    /// </summary>
    public Action OnReplaced;

    /// <summary>
    /// Values are offsets into PlaceObjects. LEFT and RIGHT step one cell; UP and DOWN step 7,
    /// which is one row only when Width is 7. CheckSiblingMovable adds them straight to a
    /// PuzzleIndex, and Update uses the same ±1 and ±7 strides for swap previews.
    /// </summary>
    public enum PuzzleDirection
    {
        NONE = 0,
        LEFT = -1,
        RIGHT = 1,
        UP = -7,
        DOWN = 7,
    }

    #region
    public int Height;
    public int Width;
    /// <summary>
    /// Minimum length of a line match. It is also the minimum group size accepted by IsValidArray
    /// and the Is*Array checks, and the count EmitContinuous needs before it emits.
    /// </summary>
    public int Continuous;
    /// <summary>
    /// World distance between neighbouring cells. It sets the board edges in Start, the one-cell
    /// limit on a drag, and the sprite size during the colour roulette.
    /// </summary>
    public float GridSize;
    /// <summary>
    /// Seconds the colour-change and clear-colour roulettes spin before their effect is applied.
    /// </summary>
    public float RouletteTime = 2.0f;
    public GameObject[] PuzzleObjectPrefabs;
    /// <summary>
    /// Spawn weight per tile type. Start reads the first mMaxRandomIndex entries, so the array must
    /// have at least that many.
    /// </summary>
    public int[] PuzzleObjectRatio;
    /// <summary>
    /// Rebuilt in Start as back-to-back ranges over the weights. For weights 3, 1, 2 the ranges
    /// start at 0, 3 and 4, end at 3, 4 and 6, and the total is 6.
    /// </summary>
    public RandomRange[] mPuzzleObjectRatioRange;
    /// <summary>
    /// The board, row-major. Most code here indexes it without null checks, so every cell must hold
    /// a tile, except between a removal and the TopToBlocks call that refills the gap.
    /// </summary>
    public PuzzleItem[] PlaceObjects;
    public int MaxChainCount;
    public GameObject SpriteRoulette;
    /// <summary>
    /// Active item. Anything other than NONE sends all input to UseItems instead of the board; each
    /// item sets it back to NONE when it finishes.
    /// </summary>
    public ItemType UseItem;
    public GameObject HealingEffect;
    public GameObject SpatialBomb;

    private float mTapTimer = 0.0f;
    /// <summary>
    /// Time of the last emit or refill. The auto-emit round in Update waits until 0.5 s have passed
    /// since it.
    /// </summary>
    private float mEmitTime = 0;
    /// <summary>
    /// Set after a tap emits a match. Idle frames keep running auto-emit rounds while it is true,
    /// and it clears after a round that attempts no emit.
    /// </summary>
    private bool mAutoEmit = false;
    /// <summary>
    /// Element 0 holds the screen position where the current press began; the drag axis and
    /// direction are measured from it.
    /// </summary>
    private Vector3[] mInputPosition = new Vector3[2];
    private bool mMousePressed = false;
    private bool mTouchPressed = false;
    /// <summary>
    /// Every group code handed out so far; CreateGroupCode returns one more than the largest.
    /// </summary>
    private List<int> mGroupCodes = new List<int>();
    /// <summary>
    /// Cell indices queued by EmitContinuous for the next auto-emit round, each index at most once.
    /// </summary>
    private List<int> mAutoEmits = new List<int>();
    /// <summary>
    /// Chain record for the current tap: the tapped group's code, then a -1 for each later round
    /// that emitted. Its Count is therefore the combo number shown.
    /// </summary>
    private List<int> mChainGroupCodes = new List<int>();
    /// <summary>
    /// Tile being dragged. It is set when a press lands on a STAY tile and cleared when the press
    /// ends.
    /// </summary>
    private PuzzleItem mTouchObject = null;
    /// <summary>
    /// Every tile made by GetRandomTile or GetRandomTileWithIndex, kept so SetEmpty can destroy
    /// them.
    /// </summary>
    private List<PuzzleItem> mPuzzleItems = new List<PuzzleItem>();

    private Camera mMainCamera;
    private GameObject mPuzzleItemShade = null;

    /// <summary>
    /// Board edges in world units. Top and left come from this object's position; bottom and right
    /// lie (Height - 1) and (Width - 1) cells away.
    /// </summary>
    private float mBorderUp;
    private float mBorderBottom;
    private float mBorderLeft;
    private float mBorderRight;
    /// <summary>
    /// Half a cell, used as the margin when a drag is tested against a board edge.
    /// </summary>
    private float mGridSizeHalf;

    /// <summary>
    /// When true, DetectContinuous runs the horizontal line pass before the 2x2 square pass. Only
    /// the colour-change reset sets it.
    /// </summary>
    private bool mHorizontalFirst;
    /// <summary>
    /// Sum of the spawn weights; random draws use it as the exclusive upper bound.
    /// </summary>
    private int mRandomRangeTotal = 0;
    /// <summary>
    /// Roulette sprite shown by UseClearColor while it spins.
    /// </summary>
    private GameObject mChangeColor = null;
    /// <summary>
    /// Number of tile types that may spawn: the stage's count, or every prefab when that count is
    /// 0.
    /// </summary>
    private int mMaxRandomIndex;

    /// <summary>
    /// When zero or more, every new tile uses this prefab index instead of the weighted draw;
    /// int.MinValue turns it off.
    /// </summary>
    public int Only = int.MinValue;

    [HideInInspector]
    public SpatialBomb mSpatialBomb;
    /// <summary>
    /// True while a colour roulette is spinning. The first call of a colour item starts it, and the
    /// first call after RouletteTime applies the effect and clears it.
    /// </summary>
    private bool mPlayChangeColor = false;
    /// <summary>
    /// Set by Victory; it stops the auto-emit rounds in Update.
    /// </summary>
    private bool mVictory = false;

    // 튜토리얼 관련 변수
    public GameObject[] TutorialItems;              // 타일 프리팹
    public StepSet[] StepSets;                      // 타일별 가능한 스텝 조합
    /// <summary>
    /// Hand markers keyed by the tile they point at. The dictionary is created only in tutorial
    /// mode or for the potion hint, so code that reads it needs one of those.
    /// </summary>
    private Dictionary<PuzzleItem, GameObject> TutorialHands; // 활성화 가능한 타일 표시 프리팹
    /// <summary>
    /// Index into StepSets. StartTutorial sets it to -1 so the first NextStep call lands on step 0.
    /// </summary>
    private int mStep;                              // 현재 가능 스텝
    public bool IsTutorial = false;                 // 튜토리얼 모드 확인용 변수

    /// <summary>
    /// Wall nearest the tap in UsePotion, held only while that call heals it.
    /// </summary>
    private WallController mPotionWall = null;

    /// <summary>
    /// Time the current roulette started.
    /// </summary>
    private float mChangeColorTime;
    /// <summary>
    /// Set to 5 by the colour change. While it is above 0, an auto-emit round handles only one
    /// queued tile, and each round that emits lowers it by one.
    /// </summary>
    private int mRouletteCount;
    /// <summary>
    /// Highlight frame around the tutorial's target tiles; each step destroys the previous frame
    /// before making a new one.
    /// </summary>
    private GameObject SpriteBorder;
    public GameObject MessageBox;
    public GameObject ShowPotionArrow;
    /// <summary>
    /// Guards RealShowFinger, so the 6 s timer and an early tap together show the hint only once.
    /// </summary>
    private bool isShowFinger = false;
    #endregion

    /// <summary>
    /// Also re-run by Reset. Borders and spawn ranges must be ready before any tile is created, and
    /// every cell must be filled before DetectContinuous, which reads all of them.
    /// </summary>
    void Start()
    {
        // 튜토리얼 메세지 창을 종료합니다.
        mVictory = false;
        Destroy(MessageBox);
        UseItem = ItemType.NONE;

        mBorderUp = transform.position.y;
        // Example: with the top at y 0, GridSize 64 and Height 5, the bottom edge is at -256.
        mBorderBottom = this.mBorderUp - this.GridSize * (this.Height - 1);
        mBorderLeft = transform.position.x;
        mBorderRight = mBorderLeft + this.GridSize * (this.Width - 1);
        mGridSizeHalf = this.GridSize / 2.0f;
        // A fresh array on each run, so after Reset no references to the destroyed tiles remain.
        PlaceObjects = new PuzzleItem[this.Height * this.Width];

        mMaxRandomIndex = PlayerController.GetStagePuzzleCount();
        if (mMaxRandomIndex == 0)
        {
            mMaxRandomIndex = PuzzleObjectPrefabs.Length;
        }

        // The total must restart at 0 because Reset runs this code again.
        mRandomRangeTotal = 0;
        mPuzzleObjectRatioRange = new RandomRange[mMaxRandomIndex];
        // Each type's range begins where the previous one ended, so a draw in [0, total) lands in
        // exactly one range.
        for (int i = 0; i < mMaxRandomIndex; ++i)
        {
            mPuzzleObjectRatioRange[i] = new RandomRange();
            mPuzzleObjectRatioRange[i].start = mRandomRangeTotal;
            mPuzzleObjectRatioRange[i].end = mRandomRangeTotal + PuzzleObjectRatio[i];

            mRandomRangeTotal += PuzzleObjectRatio[i];
        }

        if (IsTutorial)
        {
            // TutorialItems supplies one prefab per cell in row-major order, so it needs Height *
            // Width entries.
            int index = 0;
            TutorialHands = new Dictionary<PuzzleItem, GameObject>();

            // 튜토리얼은 특정 타일섬프리팹으로 타일을 구성한다.
            for (int y = 0; y < this.Height; ++y)
            {
                for (int x = 0; x < this.Width; ++x)
                {
                    // Tutorial tiles are parented and initialised here because they do not go
                    // through GetRandomTile, and so they are not added to mPuzzleItems.
                    GameObject go = (GameObject)GameObject.Instantiate(TutorialItems[index]);

                    PuzzleItem item = go.GetComponent<PuzzleItem>();
                    item.transform.parent = transform;
                    item.Initialize(this);

                    // SetPuzzleObject also sets the tile's PuzzleIndex and its X/Y from the index.
                    SetPuzzleObject(index, item);
                    index++;
                }
            }
        }
        else
        {
            if (GameManager.sInstance.ShowTurnMessage)
            {
                // Turn hint shown until DestoryMessageBox clears the ShowTurnMessage flag.
                MessageBox = (GameObject)GameObject.Instantiate(Resources.Load("StepMessage"));
                MessageBox.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("TUTO_20");
            }
            if (GameManager.sInstance.ShowPotion)
            {
                // The potion hint places hand markers, so the dictionary must exist even outside
                // the tutorial.
                TutorialHands = new Dictionary<PuzzleItem, GameObject>();
            }
            GUIFace.sInstance.menuUI.active = true;
            // 튜토리얼이 아닌 경우엔 랜덤으로 구성한다.
            int index = 0;
            for (int y = 0; y < this.Height; ++y)
            {
                for (int x = 0; x < this.Width; ++x)
                {
                    // GetRandomTile has already parented, initialised and recorded the tile.
                    GameObject go = this.GetRandomTile();
                    this.SetPuzzleObject(index, go.GetComponent<PuzzleItem>());
                    index++;
                }
            }
        }
        // Tags any matches the random fill produced, so the board can start with tappable groups.
        this.DetectContinuous();
        mMainCamera = Camera.mainCamera;
    }

    /// <summary>
    /// Update reaches a tile only through a physics raycast, so toggling colliders turns tapping
    /// and dragging of every tile on or off.
    /// </summary>
    public void SetItemCollider(bool enable)
    {
        foreach (PuzzleItem item in PlaceObjects)
        {
            if (item != null)
            {
                item.collider.enabled = enable;
            }
        }
    }

    /// <summary>
    /// Waits 3 s, then starts step 0; mStep starts at -1 because NextStep increments it before use.
    /// </summary>
    public IEnumerator StartTutorial()
    {
        yield return new WaitForSeconds(3.0f);

        mStep = -1;
        NextStep();
    }

    public void DestoryMessageBox()
    {
        Destroy(MessageBox);
        // Clearing the flag keeps Start from showing the turn message again after a Reset.
        GameManager.sInstance.ShowTurnMessage = false;
    }

    /// <summary>
    /// Destroys every tile and runs Start again, which rebuilds borders, weights and the whole
    /// board. Only and mHorizontalFirst at the time of the call shape the new fill. Start also
    /// resets UseItem and mVictory and destroys MessageBox.
    /// </summary>
    public void Reset()
    {
        foreach (PuzzleItem item in PlaceObjects)
        {
            // No null check, so every cell must be filled.
            Destroy(item.gameObject);
        }

        Start();
    }

    /// <summary>
    /// Sets every tile to LOSE; like Reset it expects a full board.
    /// </summary>
    public void LoseAndBreakPuzzles()
    {
        foreach (PuzzleItem item in PlaceObjects)
            item.State = PuzzleItem.PuzzleItemState.LOSE;
    }

    /// <summary>
    /// Called every frame while UseItem is set, with the pointer already converted to world space.
    /// It hides the menu each frame and routes to the handler for the active item.
    /// </summary>
    public void UseItems(TouchPhase aInputPhase, Vector3 aInputPosition)
    {
        GUIFace.sInstance.menuUI.active = false;
        switch (UseItem)
        {
            case ItemType.POTION:
                UsePotion(aInputPhase, aInputPosition);
                break;

            case ItemType.BOMB:
                UseBomb(aInputPhase, aInputPosition);
                break;

            case ItemType.CHANGE_COLOR:
                UseChangeColor(aInputPhase, aInputPosition);
                break;
        }
    }

    /// <summary>
    /// Acts only on a press. The press must fall in a band 10 to 60 world units above the wall
    /// generator; the wall whose x lies closest to the press is healed.
    /// </summary>
    private void UsePotion(TouchPhase aInputPhase, Vector3 aInputPosition)
    {
        if (aInputPhase == TouchPhase.Began)
        {
            float distance = float.MaxValue;
            if (aInputPosition.y > PlayerController.sInstance.WallGenerator.transform.position.y + 10 && aInputPosition.y < PlayerController.sInstance.WallGenerator.transform.position.y + 60)
            {
                foreach (WallController wallItem in PlayerController.sInstance.WallGenerator.WallControllerList)
                {
                    // A strict less-than means that on equal distances the earlier wall in the
                    // list wins.
                    if (Mathf.Abs(wallItem.transform.position.x - aInputPosition.x) < distance)
                    {
                        distance = Mathf.Abs(wallItem.transform.position.x - aInputPosition.x);
                        mPotionWall = wallItem;
                    }
                }

                // Stays null when the wall list is empty, and then the potion stays active.
                if (mPotionWall != null)
                {
                    mPotionWall.Recovery();
                    Instantiate(HealingEffect, mPotionWall.transform.position, Quaternion.identity);

                    // 포션 초기화.
                    UseItem = ItemType.NONE;
                    GUIFace.sInstance.menuUI.active = true;
                    mPotionWall = null;
                    // Clears the item state and the potion hint before the next frame; in hint
                    // mode it also restores tile colliders that the hint had disabled.
                    PlayerController.sInstance.WallGenerator.RemoveHealthBar();
                    Destroy(MessageBox);

                    GUIFace.sInstance.Arrows.SetActiveRecursively(false);
                    if (GameManager.sInstance.ShowPotion)
                    {
                        Destroy(ShowPotionArrow);
                        GameManager.sInstance.ShowPotion = false;
                        SetItemCollider(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Heals every wall at once and ends item mode. It takes no position, so it does not need a
    /// press.
    /// </summary>
    private void UseMegaPotion(TouchPhase aInputPhase, Vector3 aInputPosition)
    {
        // 포션 초기화.
        foreach (WallController wallItem in PlayerController.sInstance.WallGenerator.WallControllerList)
        {
            wallItem.Recovery();
            Instantiate(HealingEffect, wallItem.transform.position, Quaternion.identity);
        }

        UseItem = ItemType.NONE;
        GUIFace.sInstance.menuUI.active = true;
    }


    // Bomb 아이템을 사용합니다.
    private void UseBomb(TouchPhase aInputPhase, Vector3 aInputPosition)
    {
        if (aInputPhase == TouchPhase.Began)
        {
            if (MessageBox != null)
            {
                Destroy(MessageBox);
            }
            if (mSpatialBomb == null)
            {
                mSpatialBomb = ((GameObject)Instantiate(SpatialBomb)).GetComponent<SpatialBomb>();
            }
            mSpatialBomb.Initialize();
        }
        else if (aInputPhase == TouchPhase.Moved)
        {
            if (mMousePressed || mTouchPressed)
            {
                if (mSpatialBomb != null)
                {
                    // The bomb sits 64 units above the pointer, but never below y 0. A pointer at
                    // y -30 puts the bomb at 34; a pointer at y -100 pins it to 0.
                    if (aInputPosition.y > -64.0f)
                    {
                        mSpatialBomb.transform.position = aInputPosition + Vector3.up * 64.0f;
                    }
                    else
                    {
                        mSpatialBomb.transform.position = new Vector3(aInputPosition.x, 0, aInputPosition.z);
                    }
                    mSpatialBomb.BombMove();
                }
            }
        }
        else if (aInputPhase == TouchPhase.Ended)
        {
            if (mSpatialBomb != null)
            {
                // Positioned again on release, so the explosion happens at the final pointer
                // position even if the last frame had no movement.
                if (aInputPosition.y > -64.0f)
                {
                    mSpatialBomb.transform.position = aInputPosition + Vector3.up * 64.0f;
                }
                else
                {
                    mSpatialBomb.transform.position = new Vector3(aInputPosition.x, 0, aInputPosition.z);
                }
                mSpatialBomb.BombMove();
                mSpatialBomb.Explode();
            }

            UseItem = ItemType.NONE;
            GUIFace.sInstance.menuUI.active = true;
        }
    }

    /// <summary>
    /// Called every frame by UseItems. The first call starts a roulette that shows every tile as
    /// ACTIVE with the roulette animation; a later call, once RouletteTime has passed, rebuilds the
    /// whole board in a single random colour.
    /// </summary>
    public void UseChangeColor(TouchPhase aInputPhase, Vector3 aInputPosition)
    {
        if (!mPlayChangeColor)
        {
            mPlayChangeColor = true;
            mChangeColorTime = Time.time;

            // 돌리는 동안 모든 아이템을 일단 활성화 시킵니다.
            mRouletteCount = 5;
            foreach (PuzzleItem item in PlaceObjects)
            {
                if (item != null)
                {
                    item.State = PuzzleItem.PuzzleItemState.ACTIVE;
                    item.EnergyItem.animation.playAutomatically = false;
                    item.SpellItem.renderer.enabled = false;
                    exSprite sprite = item.EnergyItem.GetComponent<exSprite>();
                    sprite.customSize = true;
                    // Sprites are resized to one cell so all tiles spin at the same size.
                    sprite.width = GridSize;
                    sprite.height = GridSize;
                    sprite.scale = Vector2.one;
                    item.EnergyItem.GetComponent<exSpriteAnimation>().Play("PuzzleRoulette");
                }
            }
        }
        else
        {
            if (Time.time - mChangeColorTime > RouletteTime)
            {
                // Only forces every tile Reset creates to this type, and mHorizontalFirst makes
                // the line pass run before squares. Both are restored right after, so later
                // refills draw normally.
                Only = UnityEngine.Random.Range(0, mMaxRandomIndex);
                mHorizontalFirst = true;
                Reset();
                Only = int.MinValue;
                mHorizontalFirst = false;

                UseItem = ItemType.NONE;
                mPlayChangeColor = false;
                GUIFace.sInstance.menuUI.active = true;
            }
        }
    }

    /// <summary>
    /// Works like the colour change, but after RouletteTime it removes every tile of one random
    /// type and refills the gaps without that type.
    /// </summary>
    public void UseClearColor(TouchPhase aInputPhase, Vector3 aInputPosition)
    {
        if (!mPlayChangeColor)
        {
            mPlayChangeColor = true;
            mChangeColorTime = Time.time;
            mChangeColor = (GameObject)Instantiate(SpriteRoulette);
        }
        else
        {
            if (Time.time - mChangeColorTime > RouletteTime)
            {
                Destroy(mChangeColor);

                // Random.Range with ints excludes the upper bound, so the type is in
                // 0..mMaxRandomIndex-1.
                int random = UnityEngine.Random.Range(0, this.mMaxRandomIndex);

                int aGroupCode = CreateGroupCode();
                for (int i = 0; i < PlaceObjects.Length; ++i)
                {
                    PuzzleItem aPuzzleObject = PlaceObjects[i];
                    if (aPuzzleObject != null && (int)aPuzzleObject.PuzzleType == random)
                    {
                        Destroy(aPuzzleObject.gameObject);
                        PlaceObjects[i] = null;
                    }
                }

                // Passing the removed type as notIndex keeps the refill from spawning it again,
                // unless Only is set.
                this.TopToBlocks(random);
                this.DetectContinuous();
                // Restarts the emit timer so the auto-emit loop waits 0.5 s after the refill.
                mEmitTime = Time.time;
                mTouchObject = null;

                UseItem = ItemType.NONE;
                mPlayChangeColor = false;
                GUIFace.sInstance.menuUI.active = true;
            }
        }
    }

    /// <summary>
    /// Merges touch and mouse into one TouchPhase and position each frame, then hands them to item
    /// use, a tap or drag start, drag movement, release, or the idle auto-emit loop.
    /// </summary>
    void Update()
    {
        Vector3 inputPosition;
        TouchPhase inputPhase = TouchPhase.Stationary;

        // The first touch takes priority; the mouse is read only when no touch is present.
        if (Input.touchCount > 0)
        {
            inputPosition = Input.GetTouch(0).position;
            inputPhase = Input.GetTouch(0).phase;

            mTouchPressed = true;

            // A held finger or button is reported as Moved every frame, so drag code runs even
            // when the pointer is still.
            if (inputPhase == TouchPhase.Stationary && mTouchPressed == true)
            {
                inputPhase = TouchPhase.Moved;
            }
        }
        else
        {
            // Down and up in the same frame leave the phase at Ended, because the up check comes
            // second.
            if (Input.GetMouseButtonDown(0))
            {
                inputPhase = TouchPhase.Began;

                mTapTimer = Time.time;
                mMousePressed = true;
            }

            if (Input.GetMouseButtonUp(0))
            {
                inputPhase = TouchPhase.Ended;
                mMousePressed = false;
            }

            if (inputPhase == TouchPhase.Stationary && mMousePressed == true)
            {
                inputPhase = TouchPhase.Moved;
            }

            inputPosition = Input.mousePosition;
        }

        // While an item is active, board input is skipped completely.
        if (this.UseItem != ItemType.NONE)
        {
            this.UseItems(inputPhase, Camera.mainCamera.ScreenToWorldPoint(inputPosition));
        }
        else if (inputPhase == TouchPhase.Began)
        {
            // A tap in tutorial step 2 shows the finger hint at once, without waiting for the 6 s
            // timer.
            if (IsTutorial && mStep == 2 && !isShowFinger)
            {
                RealShowFinger();
            }


            // Any press dismisses the "click the potion" hint and restores tile colliders.
            if (GameManager.sInstance.ShowPotion && GUIFace.sInstance.mPleaseClickPotion)
            {
                Destroy(ShowPotionArrow);
                Destroy(MessageBox);
                GUIFace.sInstance.mPleaseClickPotion = false;
                GameManager.sInstance.ShowPotion = false;
                SetItemCollider(true);
            }
            // Press position, used later to decide the drag axis.
            mInputPosition[0] = inputPosition;
            Ray ray = mMainCamera.ScreenPointToRay(inputPosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (this.mTouchObject == null)
                {
                    PuzzleItem touchItem = hit.collider.gameObject.GetComponent<PuzzleItem>();
                    if (touchItem != null)
                    {
                        // ACTIVE tiles belong to a detected match, so tapping one emits it; STAY
                        // tiles can be dragged.
                        if (touchItem.State == PuzzleItem.PuzzleItemState.ACTIVE)
                        {
                            // A new tap starts a new combo chain.
                            mChainGroupCodes.Clear();

                            // On success the auto-emit loop starts 0.5 s later; in the tutorial
                            // the hands are removed and the step advances.
                            if (EmitContinuous(touchItem.PuzzleIndex, false))
                            {
                                // 터치시 튜토리얼 제거
                                if (IsTutorial)
                                {
                                    foreach (var item in TutorialHands)
                                    {
                                        Destroy(item.Value);
                                    }

                                    TutorialHands.Clear();
                                    TutorialDisableCollider();                                  
                                }

                                mAutoEmit = true;
                                mEmitTime = Time.time;
                            }

                            // Runs whether or not the emit succeeded, so any gaps are refilled and
                            // new matches tagged in the same frame.
                            this.TopToBlocks();
                            this.DetectContinuous();
                            mTouchObject = null;
                        }
                        else if (touchItem.State == PuzzleItem.PuzzleItemState.STAY)
                        {
                            // The offset between the tile and the pointer's world point is stored
                            // so the tile keeps its grab point while it moves.
                            mTouchObject = touchItem;
                            mTouchObject.OriginPosition = touchItem.transform.position;
                            mTouchObject.OriginOffset = mTouchObject.OriginPosition - mMainCamera.ScreenToWorldPoint(new Vector3(inputPosition.x, inputPosition.y, 0));
                        }
                    }
                }
            }
        }
        else if (inputPhase == TouchPhase.Moved)
        {
            // The drag code moves the tile along one axis only, within one cell of its origin, and
            // previews the swap with the neighbour it moves toward.
            if (mMousePressed || mTouchPressed)
            {
                if (mTouchObject != null)
                {
                    mTouchObject.Dragging = true;
                    // gridPosition is the tile's resting spot, pulled 35 units along -z.
                    Vector3 gridPosition = mTouchObject.OriginPosition + Vector3.back * 35;
                    Vector3 itemScreenPosition = mMainCamera.WorldToScreenPoint(mTouchObject.transform.position);
                    // Because offset subtracts the tile's own position, position.x - offset.x
                    // reduces to the pointer's world x plus the grab offset; the y case works the
                    // same way.
                    Vector3 offset = mTouchObject.transform.position - mMainCamera.ScreenToWorldPoint(new Vector3(inputPosition.x, inputPosition.y, itemScreenPosition.z)) - mTouchObject.OriginOffset;

                    PuzzleDirection aTargetGridOffset = PuzzleDirection.NONE;
                    // The axis follows the larger pointer movement since the press. If that way is
                    // blocked by a board edge or an unmovable neighbour, the other axis is tried,
                    // using the sign of the pointer's movement on it.
                    if (Mathf.Abs(inputPosition.x - mInputPosition[0].x) > Mathf.Abs(inputPosition.y - mInputPosition[0].y))
                    {
                        if (inputPosition.x < mInputPosition[0].x)
                        {
                            if (gridPosition.x > this.mBorderLeft && CheckSiblingMovable(mTouchObject, PuzzleDirection.LEFT))
                            {
                                aTargetGridOffset = PuzzleDirection.LEFT;
                            }
                            else
                            {
                                aTargetGridOffset = OperationYDirection(mInputPosition[0], inputPosition);
                            }
                        }
                        else if (inputPosition.x > mInputPosition[0].x)
                        {
                            if (gridPosition.x < this.mBorderRight && CheckSiblingMovable(mTouchObject, PuzzleDirection.RIGHT))
                            {
                                aTargetGridOffset = PuzzleDirection.RIGHT;
                            }
                            else
                            {
                                aTargetGridOffset = OperationYDirection(mInputPosition[0], inputPosition);
                            }
                        }
                    }
                    else if (inputPosition.y < mInputPosition[0].y)
                    {
                        if (gridPosition.y > this.mBorderBottom && CheckSiblingMovable(mTouchObject, PuzzleDirection.DOWN))
                        {
                            aTargetGridOffset = PuzzleDirection.DOWN;
                        }
                        else
                        {
                            aTargetGridOffset = OperationXDirection(mInputPosition[0], inputPosition);
                        }
                    }
                    else if (inputPosition.y > mInputPosition[0].y)
                    {
                        if (gridPosition.y < this.mBorderUp && CheckSiblingMovable(mTouchObject, PuzzleDirection.UP))
                        {
                            aTargetGridOffset = PuzzleDirection.UP;
                        }
                        else
                        {
                            aTargetGridOffset = OperationXDirection(mInputPosition[0], inputPosition);
                        }
                    }

                    if (aTargetGridOffset == PuzzleDirection.LEFT || aTargetGridOffset == PuzzleDirection.RIGHT)
                    {
                        // The tile keeps its resting y and z and only follows the pointer in x.
                        Vector3 aCurrentPosition = new Vector3(mTouchObject.transform.position.x - offset.x, gridPosition.y, gridPosition.z);

                        // Within one cell of the origin the tile follows the pointer when the move
                        // is allowed, and snaps back otherwise; beyond one cell it is held exactly
                        // one cell away.
                        if (aCurrentPosition.x <= gridPosition.x + this.GridSize && aCurrentPosition.x >= gridPosition.x - this.GridSize)
                        {
                            if (aTargetGridOffset == PuzzleDirection.LEFT && gridPosition.x > (mBorderLeft + mGridSizeHalf) && CheckSiblingMovable(mTouchObject, PuzzleDirection.LEFT))
                            {
                                mTouchObject.transform.position = aCurrentPosition;
                            }
                            else if (aTargetGridOffset == PuzzleDirection.RIGHT && gridPosition.x < (mBorderRight - mGridSizeHalf) && CheckSiblingMovable(mTouchObject, PuzzleDirection.RIGHT))
                            {
                                mTouchObject.transform.position = aCurrentPosition;
                            }
                            else
                            {
                                mTouchObject.transform.position = gridPosition;
                            }
                        }
                        else
                        {
                            // Example with GridSize 64 and origin x 100: a pointer target of 180
                            // puts the tile at 164 if moving right is allowed, and back at 100
                            // otherwise.
                            if (aCurrentPosition.x > gridPosition.x + this.GridSize)
                            {
                                if (gridPosition.x < (mBorderRight - mGridSizeHalf) && CheckSiblingMovable(mTouchObject, PuzzleDirection.RIGHT))
                                {
                                    mTouchObject.transform.position = gridPosition + Vector3.right * this.GridSize;
                                }
                                else
                                {
                                    mTouchObject.transform.position = gridPosition;
                                }
                            }
                            if (aCurrentPosition.x < gridPosition.x - this.GridSize)
                            {
                                if (gridPosition.x > (mBorderLeft + mGridSizeHalf) && CheckSiblingMovable(mTouchObject, PuzzleDirection.LEFT))
                                {
                                    mTouchObject.transform.position = gridPosition + Vector3.left * this.GridSize;
                                }
                                else
                                {
                                    mTouchObject.transform.position = gridPosition;
                                }
                            }
                        }
                    }

                    // Same rules as the horizontal case, applied to y.
                    if (aTargetGridOffset == PuzzleDirection.UP || aTargetGridOffset == PuzzleDirection.DOWN)
                    {
                        Vector3 aCurrentPosition = new Vector3(gridPosition.x, mTouchObject.transform.position.y - offset.y, gridPosition.z);

                        if (aCurrentPosition.y <= gridPosition.y + this.GridSize && aCurrentPosition.y >= gridPosition.y - this.GridSize)
                        {
                            if (aTargetGridOffset == PuzzleDirection.UP && gridPosition.y < (mBorderUp - mGridSizeHalf) && CheckSiblingMovable(mTouchObject, PuzzleDirection.UP))
                            {
                                mTouchObject.transform.position = aCurrentPosition;
                            }
                            else if (aTargetGridOffset == PuzzleDirection.DOWN && gridPosition.y > (mBorderBottom + mGridSizeHalf) && CheckSiblingMovable(mTouchObject, PuzzleDirection.DOWN))
                            {
                                mTouchObject.transform.position = aCurrentPosition;
                            }
                            else
                            {
                                mTouchObject.transform.position = gridPosition;
                            }
                        }
                        else
                        {
                            if (aCurrentPosition.y > gridPosition.y + this.GridSize)
                            {
                                if (gridPosition.y < (mBorderUp - mGridSizeHalf) && CheckSiblingMovable(mTouchObject, PuzzleDirection.UP))
                                {
                                    mTouchObject.transform.position = gridPosition + Vector3.up * this.GridSize;
                                }
                                else
                                {
                                    mTouchObject.transform.position = gridPosition;
                                }
                            }
                            if (aCurrentPosition.y < gridPosition.y - this.GridSize)
                            {
                                if (gridPosition.y > (mBorderBottom + mGridSizeHalf) && CheckSiblingMovable(mTouchObject, PuzzleDirection.DOWN))
                                {
                                    mTouchObject.transform.position = gridPosition + Vector3.down * this.GridSize;
                                }
                                else
                                {
                                    mTouchObject.transform.position = gridPosition;
                                }
                            }
                        }
                    }

                    // A move of more than 15 units from the resting spot toward a neighbour
                    // previews the swap with that neighbour; smaller moves undo the preview.
                    float aSwapMoveThreshold = 15.0f;
                    bool isOrigin = true;

                    // Each of the four neighbours is checked. Since the tile moves along one axis
                    // at most, no more than one of them is previewed.
                    if (mTouchObject.transform.position.x > gridPosition.x + aSwapMoveThreshold)
                    {
                        MoveSibling(mTouchObject.PuzzleIndex + 1);
                        isOrigin = false;
                    }
                    else
                    {
                        ResetSibling(mTouchObject.PuzzleIndex + 1);
                    }

                    if (mTouchObject.transform.position.x < gridPosition.x - aSwapMoveThreshold)
                    {
                        MoveSibling(mTouchObject.PuzzleIndex - 1);
                        isOrigin = false;
                    }
                    else
                    {
                        ResetSibling(mTouchObject.PuzzleIndex - 1);
                    }

                    if (mTouchObject.transform.position.y > gridPosition.y + aSwapMoveThreshold)
                    {
                        // Up is a lower index, 7 cells back, matching PuzzleDirection.UP.
                        MoveSibling(mTouchObject.PuzzleIndex - 7);
                        isOrigin = false;
                    }
                    else
                    {
                        ResetSibling(mTouchObject.PuzzleIndex - 7);
                    }

                    if (mTouchObject.transform.position.y < gridPosition.y - aSwapMoveThreshold)
                    {
                        MoveSibling(mTouchObject.PuzzleIndex + 7);
                        isOrigin = false;
                    }
                    else
                    {
                        ResetSibling(mTouchObject.PuzzleIndex + 7);
                    }

                    // With no neighbour previewed, the shade eases back toward the tile's own
                    // origin.
                    if (isOrigin && mPuzzleItemShade != null)
                    {
                        mPuzzleItemShade.transform.position = Vector3.Lerp(mPuzzleItemShade.transform.position, new Vector3(mTouchObject.OriginPosition.x, mTouchObject.OriginPosition.y, mTouchObject.OriginPosition.z + 35), Time.deltaTime * 50.0f);
                    }
                }
            }
        }
        else if (inputPhase == TouchPhase.Ended)
        {
            // On release the shade is removed and the previewed pair, if any, is swapped.
            if (mPuzzleItemShade != null)
            {
                Destroy(mPuzzleItemShade);
                mPuzzleItemShade = null;
            }
            try
            {
                // A swap needs a neighbour recorded as MovingPair by MoveSibling that is not the
                // dragged tile itself.
                if (mTouchObject != null && mTouchObject.MovingPair != null && mTouchObject != mTouchObject.MovingPair)
                {
                    if (this.ReplacePuzzleObject(mTouchObject, mTouchObject.MovingPair))
                    {
                        if (OnReplaced != null)
                        {
                            OnReplaced();
                        }


                        // A successful swap advances the stage index, and new matches are tagged
                        // right away.
                        PlayerController.sInstance.StageController.IncrementStageIndex(true);
                        this.DetectContinuous();

                        if (IsTutorial)
                        {
                            // In the tutorial, the hand on the moved tile is removed and colliders
                            // are re-enabled only for the current step's EmitableIndex cells.
                            if (mTouchObject != null && TutorialHands.ContainsKey(mTouchObject))
                            {
                                Destroy(TutorialHands[mTouchObject]);
                                TutorialHands.Remove(mTouchObject);
                            }
                            Destroy(SpriteBorder);
                            int index = 0;
                            if (mStep == 0)
                            {
                                if (MessageBox != null)
                                {
                                    Destroy(MessageBox);
                                }
                                MessageBox = (GameObject)GameObject.Instantiate(Resources.Load("StepMessage"));
                                MessageBox.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("TUTO_16");
                            }
                            for (int i = 0; i < PlaceObjects.Length; ++i)
                            {
                                if (PlaceObjects[i] != null)
                                {
                                    if (!StepSets[mStep].EmitableIndex.Contains(i))
                                    {
                                        PlaceObjects[i].collider.enabled = false;
                                    }
                                    else
                                    {
                                        PlaceObjects[i].collider.enabled = true;
                                        // A new hand is placed on the third emitable cell of the
                                        // step and on every master tile, with a larger offset for
                                        // master tiles.
                                        if (index == 2 || PlaceObjects[i].IsMaster)
                                        {
                                            TutorialHands.Add(PlaceObjects[i], (GameObject)GameObject.Instantiate(Resources.Load("Hand")));
                                            TutorialHands[PlaceObjects[i]].transform.GetChild(0).animation.Play("AnimateArrowClick");
                                            if (PlaceObjects[i].IsMaster)
                                            {
                                                TutorialHands[PlaceObjects[i]].transform.position = PlaceObjects[i].transform.position + Vector3.down * 50 + Vector3.right * 50 + Vector3.back * 10;
                                            }
                                            else
                                            {
                                                TutorialHands[PlaceObjects[i]].transform.position = PlaceObjects[i].transform.position + Vector3.down * 40 + Vector3.right * 20 + Vector3.back * 10;
                                            }
                                        }
                                        index++;
                                    }
                                }
                            }
                            // Step 3 moves on as soon as its swap succeeds.
                            if (mStep == 3)
                            {

                                NextStep();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs even if the swap code throws, so drag state never carries over to the next
                // press.
                if (mTouchObject != null)
                {
                    if (mTouchObject.MovingPair != null)
                    {
                        mTouchObject.MovingPair.Dragging = false;
                        mTouchObject.MovingPair = null;
                    }
                    mTouchObject.OriginPosition = Vector3.zero;
                    mTouchObject.OriginOffset = Vector3.zero;
                    mTouchObject.TargetPosition = Vector3.zero;
                    mTouchObject.Dragging = false;
                    mTouchObject = null;
                }
                mTouchPressed = false;
            }
        }
        else if (!mVictory)
        {
            // Idle frames with no press. Every 0.5 s after the last emit, queued cells that are
            // still ACTIVE are emitted again, giving chain reactions.
            if (mAutoEmit && Time.time - mEmitTime > 0.5f)
            {
                mAutoEmit = false;
                bool isAutoEmitContinued = false;
                // The queue is copied and cleared first, because EmitContinuous adds new indices
                // for the next round while this one runs.
                int[] aEmit = new int[this.mAutoEmits.Count];
                this.mAutoEmits.CopyTo(aEmit);
                this.mAutoEmits.Clear();
                bool isCombo = false;
                for (int i = 0; i < PlaceObjects.Length; ++i)
                {
                    if (PlaceObjects[i] == null)
                    {
                        continue;
                    }
                    if (PlaceObjects[i].State == PuzzleItem.PuzzleItemState.ACTIVE && aEmit.Contains(i))
                    {
                        // A tile scaled to zero cannot start an emit, so another tile of the same
                        // group with a non-zero scale is used instead.
                        if (PlaceObjects[i].transform.localScale == Vector3.zero)
                        {
                            int findNotNull = int.MinValue;
                            foreach (PuzzleItem item in this.FindItemByGroupCode(PlaceObjects[i].GroupCode))
                            {
                                if (item.transform.localScale != Vector3.zero)
                                {
                                    findNotNull = item.PuzzleIndex;
                                    break;
                                }
                            }
                            if (findNotNull != int.MinValue)
                            {
                                if (EmitContinuous(findNotNull, true))
                                {
                                    isCombo = true;
                                    // 서로 연동되서 터진 블럭
                                    if (IsTutorial)
                                    {
                                        foreach (var item in TutorialHands)
                                        {
                                            Destroy(item.Value);
                                        }

                                        TutorialHands.Clear();
                                        TutorialDisableCollider();
                                    }

                                    isCombo = true;
                                }
                                isAutoEmitContinued = true;
                                // While the roulette count is positive, the round stops after its
                                // first attempt.
                                if (mRouletteCount > 0)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (EmitContinuous(i, true))
                            {
                                // 서로 연동되서 터진 블럭
                                if (IsTutorial)
                                {
                                    foreach (var item in TutorialHands)
                                    {
                                        Destroy(item.Value);
                                    }

                                    TutorialHands.Clear();
                                    TutorialDisableCollider();
                                }
                                
                                isCombo = true;
                            }
                            isAutoEmitContinued = true;
                            if (mRouletteCount > 0)
                            {
                                break;
                            }
                        }
                    }
                }

                // With no roulette pending, each round that emitted adds one step to the chain.
                // After a tap of group g the list has 1 entry, so the first such round shows combo
                // 1 and grows the list to 2.
                if (mRouletteCount == 0)
                {
                    if (isCombo)
                    {
                        if (mChainGroupCodes.Count != 0)
                        {
                            GUIFace.ShowCombo(mChainGroupCodes.Count);
                            PlayerController.SetComboCount(mChainGroupCodes.Count);
                        }
                        mChainGroupCodes.Add(-1);
                    }
                }
                else if (isCombo)
                {
                    mRouletteCount--;
                    if (mRouletteCount < 0)
                    {
                        mRouletteCount = 0;
                    }
                }

                // Gaps are refilled and new matches tagged, then the timer restarts. The loop
                // continues only if this round attempted an emit.
                this.TopToBlocks();
                this.DetectContinuous();
                mEmitTime = Time.time;
                mAutoEmit = isAutoEmitContinued;
            }
        }
    }

    /// <summary>
    /// Closes the current message and advances the tutorial step.
    /// </summary>
    private void TutorialDisableCollider()
    {
        Destroy(MessageBox);
        NextStep();
    }

    // 튜토리얼 클리어 체크.
    public bool NextStep()
    {
        mStep++;
        if (mStep >= StepSets.Length)
        {
            IsTutorial = false;
            for (int i = 0; i < PlaceObjects.Length; ++i)
            {
                if (PlaceObjects[i] != null)
                {
                    PlaceObjects[i].collider.enabled = true;
                }
            }
            return false;
        }
        foreach (PuzzleItem aPuzzleItem in PlaceObjects)
        {
            if (aPuzzleItem != null)
            {
                // Steps 2 and 3 start with every tile disabled; RealShowFinger and WaitMessage
                // enable their cells later.
                if (StepSets[mStep].ContainsIndex(aPuzzleItem.PuzzleIndex) && mStep != 2 && mStep != 3)
                    aPuzzleItem.collider.enabled = true;
                else
                    aPuzzleItem.collider.enabled = false;
            }
        }

        // Each ActivableIndex entry gets one hand on its From tile, with an arrow for UP, LEFT or
        // RIGHT; other directions get no animation.
        foreach (var item in StepSets[mStep].ActivableIndex)
        {
            PuzzleItem aItem = PlaceObjects[item.From];

            if (!TutorialHands.ContainsKey(aItem))
            {
                TutorialHands.Add(aItem, (GameObject)GameObject.Instantiate(Resources.Load("Hand")));
                TutorialHands[aItem].transform.position = new Vector3(aItem.transform.position.x + 20, aItem.transform.position.y - 32, 0.0f);

                switch (item.Direction)
                {
                    case PuzzleDirection.UP:
                        TutorialHands[aItem].transform.GetChild(0).animation.Play("AnimateArrowUp");
                        break;
                    case PuzzleDirection.LEFT:
                        TutorialHands[aItem].transform.GetChild(0).animation.Play("AnimateArrowLeft");
                        break;
                    case PuzzleDirection.RIGHT:
                        TutorialHands[aItem].transform.GetChild(0).animation.Play("AnimateArrowRight");
                        break;
                }
            }
        }

        // 첫번째 튜토리얼 , 4번 2 3 터치
        if (mStep == 0)
        {
            // Frame and message positions use fixed cell indices, so they depend on the tutorial
            // board layout.
            SpriteBorder = (GameObject)GameObject.Instantiate(Resources.Load("SpriteBorder"));
            SpriteBorder.transform.position = PlaceObjects[2].transform.position + Vector3.down * 31 + Vector3.back * 50;
            MessageBox = (GameObject)GameObject.Instantiate(Resources.Load("StepMessage"));
            MessageBox.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("TUTO_15");
        }

        // 두번째 2 3 6 7 터치
        else if (mStep == 1)
        {
            Destroy(SpriteBorder);
            SpriteBorder = (GameObject)GameObject.Instantiate(Resources.Load("SpriteBorder"));
            SpriteBorder.GetComponent<exSpriteBorder>().width = 165;
            SpriteBorder.GetComponent<exSpriteBorder>().height = 98;
            SpriteBorder.transform.position = PlaceObjects[19].transform.position + Vector3.right * 31 + Vector3.back * 50;
            MessageBox = (GameObject)GameObject.Instantiate(Resources.Load("StepMessage"));
            MessageBox.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("TUTO_007");
        }
        // 세번째 7스왑 
        else if (mStep == 2)
        {
            // Hands are hidden until the finger hint shows them, after 6 s or on the next tap.
            foreach (var item in TutorialHands)
            {
                item.Value.SetActiveRecursively(false);
            }
            GUITutorialPanel.sInstance.Steps[6].transform.Find("SpriteArea").gameObject.SetActiveRecursively(true);
            MessageBox = (GameObject)GameObject.Instantiate(Resources.Load("StepMessage"));
            MessageBox.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("TUTO_009");
            isShowFinger = false;
            StartCoroutine(ShowFinger());
        }
        // 네번째 2 3 터치
        else if (mStep == 3)
        {
            foreach (var item in TutorialHands)
            {
                item.Value.SetActiveRecursively(false);
            }
            // Step 3 shows its hands, colliders and message only after a 2 s delay.
            StartCoroutine(WaitMessage());
        }
            // 다섯번째 22 23 터치
        else if (mStep == 4)
        {
            Destroy(SpriteBorder);
            SpriteBorder = (GameObject)GameObject.Instantiate(Resources.Load("SpriteBorder"));
            SpriteBorder.GetComponent<exSpriteBorder>().width = 165;
            SpriteBorder.GetComponent<exSpriteBorder>().height = 98;
            SpriteBorder.transform.position = PlaceObjects[22].transform.position + Vector3.right * 31 + Vector3.back * 50;
        }

        // Each step consumes its Turn count of stage turns, passing false unlike a player swap.
        for (int i = 0; i < StepSets[mStep].Turn; ++i)
        {
            PlayerController.sInstance.StageController.IncrementStageIndex(false);
        }

        return true;
    }

    /// <summary>
    /// Runs 2 s after step 3 starts. It shows the hands with an up arrow, enables the step's cells,
    /// and places a frame at cell 10 with a shorter message box.
    /// </summary>
    private IEnumerator WaitMessage()
    {
        yield return new WaitForSeconds(2f);
        foreach (var pair in TutorialHands)
        {
            pair.Value.SetActiveRecursively(true);
            pair.Value.transform.GetChild(0).animation.Play("AnimateArrowUp");
        }

        foreach (PuzzleItem item in PlaceObjects)
        {
            if (item != null)
            {
                if (StepSets[mStep].ContainsIndex(item.PuzzleIndex))
                    item.collider.enabled = true;
                else
                    item.collider.enabled = false;
            }
        }

        SpriteBorder = (GameObject)GameObject.Instantiate(Resources.Load("SpriteBorder"));
        SpriteBorder.transform.position = PlaceObjects[10].transform.position + Vector3.down * 31 + Vector3.back * 50;

        Destroy(MessageBox);
        MessageBox = (GameObject)GameObject.Instantiate(Resources.Load("StepMessage"));
        MessageBox.GetComponent<exSpriteBorder>().height = 48;
        MessageBox.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("TUTO_17");
    }

    /// <summary>
    /// Shows the finger hint 6 s after step 2 begins, unless a tap has already shown it.
    /// </summary>
    private IEnumerator ShowFinger()
    {
        yield return new WaitForSeconds(6f);

        if (!isShowFinger)
        {
            RealShowFinger();
        }
    }

    /// <summary>
    /// The flag is set first, so a second call does nothing. The hand move below adds to the
    /// current position and would stack if it ran twice.
    /// </summary>
    private void RealShowFinger()
    {
        isShowFinger = true;
        foreach (PuzzleItem item in PlaceObjects)
        {
            if (item != null)
            {
                if (StepSets[mStep].ContainsIndex(item.PuzzleIndex))
                    item.collider.enabled = true;
                else
                    item.collider.enabled = false;
            }
        }

        foreach (var pair in TutorialHands)
        {
            pair.Value.SetActiveRecursively(true);
            // Hands are turned 180 degrees about z and moved 64 up and 32 left to point at the
            // swap.
            pair.Value.transform.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
            pair.Value.transform.position += Vector3.up * 64 + Vector3.left * 32;
            pair.Value.transform.GetChild(0).animation.Play("AnimateArrowRight");
        }

        Destroy(MessageBox);
        MessageBox = (GameObject)GameObject.Instantiate(Resources.Load("StepMessage"));
        MessageBox.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("TUTO_006");
        GUITutorialPanel.sInstance.Steps[6].transform.Find("SpriteArea").gameObject.SetActiveRecursively(false);

        Destroy(SpriteBorder);
        SpriteBorder = (GameObject)GameObject.Instantiate(Resources.Load("SpriteBorder"));
        SpriteBorder.GetComponent<exSpriteBorder>().width = 165;
        SpriteBorder.GetComponent<exSpriteBorder>().height = 98;
        SpriteBorder.transform.position = PlaceObjects[31].transform.position + Vector3.right * 31 + Vector3.back * 50;
    }

    /// <summary>
    /// Plays each tile's victory effect; mVictory stops the auto-emit loop from changing the board
    /// afterwards.
    /// </summary>
    public void Victory()
    {
        mVictory = true;
        foreach (PuzzleItem aItem in PlaceObjects)
        {
            if (aItem != null)
            {
                aItem.VictoryPerformance();
            }
        }
    }

    /// <summary>
    /// Previews a swap with the tile at aIndex. If it is a STAY tile of another type, it becomes
    /// MovingPair and eases toward the dragged tile's origin, closing about a tenth of the gap per
    /// frame at 60 fps. The index must hold a tile, because it is read without a null check.
    /// </summary>
    private void MoveSibling(int aIndex)
    {
        if (aIndex >= 0 && aIndex < PlaceObjects.Length)
        {
            PuzzleItem aSiblingItem = PlaceObjects[aIndex];
            if (aSiblingItem.State == PuzzleItem.PuzzleItemState.STAY && mTouchObject.PuzzleType != aSiblingItem.PuzzleType)
            {
                mTouchObject.MovingPair = aSiblingItem;
                if (mPuzzleItemShade != null)
                {
                    // The shade target is recomputed only when none is set yet or the pair has
                    // changed.
                    if (mTouchObject.TargetPosition == Vector3.zero || mPuzzleItemShade.GetComponent<PuzzleItem>().MovingPair != aSiblingItem)
                    {
                        mTouchObject.TargetPosition = new Vector3(aSiblingItem.X * 64, aSiblingItem.Y * 64, aSiblingItem.transform.localPosition.z);
                        mPuzzleItemShade.GetComponent<PuzzleItem>().MovingPair = aSiblingItem;
                    }
                }
                aSiblingItem.Dragging = true;
                aSiblingItem.transform.position = Vector3.Lerp(aSiblingItem.transform.position, mTouchObject.OriginPosition, Time.deltaTime * 10.0f);
                if (mPuzzleItemShade != null)
                {
                    mPuzzleItemShade.transform.localPosition = Vector3.Lerp(mPuzzleItemShade.transform.localPosition, new Vector3(mTouchObject.TargetPosition.x, mTouchObject.TargetPosition.y, mTouchObject.TargetPosition.z + 35), Time.deltaTime * 50.0f);
                }
            }
        }
    }

    /// <summary>
    /// Undoes a preview for the tile at the index. MovingPair is cleared only if it is that tile,
    /// so resetting one neighbour keeps a preview of another.
    /// </summary>
    private void ResetSibling(int iSiblingIndex)
    {
        if (iSiblingIndex >= 0 && iSiblingIndex < PlaceObjects.Length)
        {
            if (PlaceObjects[iSiblingIndex] != null)
            {
                PlaceObjects[iSiblingIndex].Dragging = false;
                if (mTouchObject.MovingPair != null && mTouchObject.MovingPair.Equals(PlaceObjects[iSiblingIndex]))
                {
                    mTouchObject.MovingPair = null;
                    mTouchObject.TargetPosition = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// True when the tile may move in the given direction: the neighbour is a STAY tile of another
    /// type, or there is no neighbour. The index maths does not stop at row ends, so callers also
    /// test the board edges.
    /// </summary>
    private bool CheckSiblingMovable(PuzzleItem aPuzzleItem, PuzzleDirection iDirection)
    {
        int aSiblingIndex = aPuzzleItem.PuzzleIndex + (int)iDirection;
        if (aSiblingIndex >= 0 && aSiblingIndex < PlaceObjects.Length)
        {
            PuzzleItem aSiblingItem = PlaceObjects[aSiblingIndex];
            if (aSiblingItem != null)
            {
                return aPuzzleItem.PuzzleType != aSiblingItem.PuzzleType && aSiblingItem.State == PuzzleItem.PuzzleItemState.STAY;
            }
        }
        // A neighbour index outside the array counts as movable; Update relies on its border
        // checks for that case.
        return true;
    }

    /// <summary>
    /// Sign of the y change from origin to target; equal y gives NONE.
    /// </summary>
    public PuzzleDirection OperationYDirection(Vector3 originPosition, Vector3 targetPosition)
    {
        if (targetPosition.y < originPosition.y)
        {
            return PuzzleDirection.DOWN;
        }
        else if (targetPosition.y > originPosition.y)
        {
            return PuzzleDirection.UP;
        }
        return PuzzleDirection.NONE;
    }

    /// <summary>
    /// Sign of the x change from origin to target; equal x gives NONE.
    /// </summary>
    public PuzzleDirection OperationXDirection(Vector3 originPosition, Vector3 targetPosition)
    {
        if (targetPosition.x < originPosition.x)
        {
            return PuzzleDirection.LEFT;
        }
        else if (targetPosition.x > originPosition.x)
        {
            return PuzzleDirection.RIGHT;
        }
        return PuzzleDirection.NONE;
    }

    /// <summary>
    /// Puts a tile in a cell and syncs its index and grid X/Y. Example with Width 7: index 17 gives
    /// X 3, Y 2.
    /// </summary>
    private void SetPuzzleObject(int aIndex, PuzzleItem aPuzzleItem)
    {
        this.PlaceObjects[aIndex] = aPuzzleItem;
        this.PlaceObjects[aIndex].PuzzleIndex = aIndex;
        this.PlaceObjects[aIndex].SetXY(aIndex % this.Width, aIndex / this.Width);
    }

    /// <summary>
    /// Index-based swap with the neighbour at aIndex + aDirection. It applies the same rules as the
    /// tile overload, without the tutorial filter or null checks.
    /// </summary>
    private bool ReplacePuzzleObject(int aIndex, int aDirection)
    {
        int aSiblingIndex = aIndex + aDirection;
        if (this.PlaceObjects.Length > aSiblingIndex && aSiblingIndex >= 0)
        {
            PuzzleItem aPuzzleItem = this.PlaceObjects[aIndex];
            PuzzleItem bPuzzleItem = this.PlaceObjects[aSiblingIndex];
            if (aPuzzleItem.PuzzleType != bPuzzleItem.PuzzleType)
            {
                if (aPuzzleItem.X == bPuzzleItem.X || aPuzzleItem.Y == bPuzzleItem.Y)
                {
                    if (aPuzzleItem.State == PuzzleItem.PuzzleItemState.STAY && bPuzzleItem.State == PuzzleItem.PuzzleItemState.STAY)
                    {
                        int bPuzzleItemIndex = bPuzzleItem.PuzzleIndex;

                        SoundController.PlaySE(SEClips.CHANGE);
                        SetPuzzleObject(aPuzzleItem.PuzzleIndex, bPuzzleItem);
                        SetPuzzleObject(bPuzzleItemIndex, aPuzzleItem);

                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Swaps two tiles if they differ in type, share a row or column, and are both STAY. In the
    /// tutorial, a tile named as a From in the current step may only swap with its matching To.
    /// </summary>
    private bool ReplacePuzzleObject(PuzzleItem aPuzzleItem, PuzzleItem bPuzzleItem)
    {
        if (IsTutorial)
        {
            foreach (var item in StepSets[mStep].ActivableIndex)
            {
                if (item.From == aPuzzleItem.PuzzleIndex)
                {
                    if (item.To != bPuzzleItem.PuzzleIndex)
                        return false;
                }
            }
        }

        if (aPuzzleItem != null && bPuzzleItem != null)
        {
            if (aPuzzleItem.PuzzleType != bPuzzleItem.PuzzleType)
            {
                if (aPuzzleItem.X == bPuzzleItem.X || aPuzzleItem.Y == bPuzzleItem.Y)
                {
                    if (aPuzzleItem.State == PuzzleItem.PuzzleItemState.STAY && bPuzzleItem.State == PuzzleItem.PuzzleItemState.STAY)
                    {
                        // b's index is saved first, because the first SetPuzzleObject overwrites
                        // b.PuzzleIndex. With a at 10 and b at 11, b becomes 10, and a must still
                        // go to 11.
                        int bPuzzleItemIndex = bPuzzleItem.PuzzleIndex;

                        SoundController.PlaySE(SEClips.CHANGE);
                        SetPuzzleObject(aPuzzleItem.PuzzleIndex, bPuzzleItem);
                        SetPuzzleObject(bPuzzleItemIndex, aPuzzleItem);

                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The old slot is cleared before the new one is written, so moving a tile onto its own index
    /// leaves it in place.
    /// </summary>
    public void MovePuzzleItemIndex(PuzzleItem aPuzzleItem, int toIndex)
    {
        this.PlaceObjects[aPuzzleItem.PuzzleIndex] = null;
        this.PlaceObjects[toIndex] = aPuzzleItem;
        aPuzzleItem.SetIndex(toIndex);
    }

    /// <summary>
    /// Returns a PuzzleDirection as an int, or 0 when either tile is not STAY or they share no row
    /// or column. Equal Y in the same column yields DOWN, and equal X in the same row yields LEFT.
    /// </summary>
    public int IsReplacable(PuzzleItem aItem, PuzzleItem bItem)
    {
        if (aItem.State != PuzzleItem.PuzzleItemState.STAY || bItem.State != PuzzleItem.PuzzleItemState.STAY)
        {
            return 0;
        }
        if (aItem.X == bItem.X)
        {
            if (aItem.Y - bItem.Y < 0)
            {
                return (int)PuzzleDirection.UP;
            }
            else
            {
                return (int)PuzzleDirection.DOWN;
            }
        }
        else if (aItem.Y == bItem.Y)
        {
            if (aItem.X - bItem.X > 0)
            {
                return (int)PuzzleDirection.RIGHT;
            }
            else
            {
                return (int)PuzzleDirection.LEFT;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Chooses a direction from the axis with the larger change between two points. Coordinates are
    /// compared by absolute value, so x -10 and x 10 count as equal. A tie, or an item that is null
    /// or not STAY, gives 0.
    /// </summary>
    public int IsReplacable(PuzzleItem aItem, Vector3 aPoint, Vector3 bPoint)
    {
        if (aItem == null || aItem.State != PuzzleItem.PuzzleItemState.STAY)
        {
            return 0;
        }
        float aX = Mathf.Abs(aPoint.x);
        float aY = Mathf.Abs(aPoint.y);
        float bX = Mathf.Abs(bPoint.x);
        float bY = Mathf.Abs(bPoint.y);
        if (Mathf.Abs(aX - bX) < Mathf.Abs(aY - bY))
        {
            if (aY - bY < 0)
            {
                return (int)PuzzleDirection.UP;
            }
            else
            {
                return (int)PuzzleDirection.DOWN;
            }
        }
        else if (Mathf.Abs(aX - bX) > Mathf.Abs(aY - bY))
        {
            if (aX - bX > 0)
            {
                return (int)PuzzleDirection.RIGHT;
            }
            else
            {
                return (int)PuzzleDirection.LEFT;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Only clears the slot; the tile object itself is left as it is.
    /// </summary>
    public void DestroyPuzzleItem(int iIndex)
    {
        this.PlaceObjects[iIndex] = null;
    }

    /// <summary>
    /// Weighted draw: a value in [0, mRandomRangeTotal) picks the range that contains it, whose
    /// position is the prefab index, unless Only overrides it. The tile is parented, initialised
    /// and recorded, but not placed in PlaceObjects.
    /// </summary>
    public GameObject GetRandomTile()
    {
        int randomValue = UnityEngine.Random.Range(0, mRandomRangeTotal);

        int index = 0;
        foreach (RandomRange aRange in mPuzzleObjectRatioRange)
        {
            if (aRange.Contains(randomValue))
            {
                break;
            }
            index++;
        }

        GameObject puzzleToken = (GameObject)GameObject.Instantiate(this.PuzzleObjectPrefabs[Only < 0 ? index : Only]);
        puzzleToken.transform.parent = transform;
        puzzleToken.GetComponent<PuzzleItem>().Initialize(this);
        this.mPuzzleItems.Add(puzzleToken.GetComponent<PuzzleItem>());
        return puzzleToken;
    }

    /// <summary>
    /// Creates the tile for cell iIndex and stores it there. The draw is repeated while it yields
    /// notIndex, so that type is never chosen. In the tutorial, the current step's TutorialItems
    /// take precedence for that cell. The tile starts below the board in its column.
    /// </summary>
    public GameObject GetRandomTileWithIndex(int iIndex, int notIndex)
    {
        int index;
        do
        {
            int randomValue = UnityEngine.Random.Range(0, mRandomRangeTotal);

            index = 0;
            foreach (RandomRange aRange in mPuzzleObjectRatioRange)
            {
                if (aRange.Contains(randomValue))
                {
                    break;
                }
                index++;
            }
        }
        while (notIndex != int.MinValue && index == notIndex);

        GameObject puzzleToken = null;

        if (IsTutorial)
        {
            foreach (var item in StepSets[mStep].TutorialItems)
            {
                if (item.Index == iIndex)
                {
                    puzzleToken = (GameObject)GameObject.Instantiate(item.Item);
                    // Tutorial tiles outside the step's set come in with colliders disabled.
                    if (!StepSets[mStep].ContainsIndex(iIndex))
                    {
                        puzzleToken.collider.enabled = false;
                    }
                    break;
                }
            }
        }

        if (puzzleToken == null)
        {
            puzzleToken = (GameObject)GameObject.Instantiate(this.PuzzleObjectPrefabs[Only < 0 ? index : Only]);
        }
        puzzleToken.transform.parent = transform;
        puzzleToken.GetComponent<PuzzleItem>().Initialize(this);
        puzzleToken.GetComponent<PuzzleItem>().SetIndex(iIndex);
        // x is the cell's column times GridSize; y is Height + 1 cells below this object.
        puzzleToken.transform.localPosition = new Vector3(iIndex % this.Width * this.GridSize, (this.Height + 1) * this.GridSize * -1, 0);

        this.PlaceObjects[iIndex] = puzzleToken.GetComponent<PuzzleItem>();

        this.mPuzzleItems.Add(puzzleToken.GetComponent<PuzzleItem>());
        return puzzleToken;
    }

    /// <summary>
    /// Destroys every tile created by the random spawners. Tutorial tiles from Start are not in
    /// this list, and destroyed tiles compare equal to null and are skipped.
    /// </summary>
    public void SetEmpty()
    {
        foreach (PuzzleItem aPuzzleItem in this.mPuzzleItems)
        {
            if (aPuzzleItem != null)
            {
                Destroy(aPuzzleItem.gameObject);
            }
        }
    }

    /// <summary>
    /// Tags matches on a full board. It runs the 2x2 squares, a horizontal pass and a vertical
    /// pass; each match gets a new group code, and its items are also added to iContinuousItems
    /// when a list is given. mHorizontalFirst moves the square pass after the horizontal one.
    /// </summary>
    public void DetectContinuous(List<List<PuzzleItem>> iContinuousItems = null)
    {
        // 2x2
        if(!mHorizontalFirst)
        DetectRegularSquare(iContinuousItems);


        // Every cell starts a scan rightward along its row while tiles stay STAY and of the same
        // type. The scan fails if it stops before Continuous tiles; a scan that reaches Width
        // tiles without stopping also counts as a match.
        for (int i = 0; i < this.Height; ++i)
        {
            for (int j = 0; j < this.Width; ++j)
            {
                bool isContinuous = true;
                int index = i * this.Width + j;
                int scope = 0;
                int gridY = this.PlaceObjects[index].Y;
                for (int a = 0; a < this.Width; ++a)
                {
                    // The row change is found through Y, because index + a runs into the next row.
                    if (index + a >= this.PlaceObjects.Length || gridY != this.PlaceObjects[index + a].Y)
                    {
                        if (a < this.Continuous)
                        {
                            isContinuous = false;
                        }
                        break;
                    }
                    else if (this.PlaceObjects[index + a].State != PuzzleItem.PuzzleItemState.STAY)
                    {
                        if (a < this.Continuous)
                        {
                            isContinuous = false;
                        }
                        break;
                    }
                    else if (this.PlaceObjects[index].PuzzleType != this.PlaceObjects[index + a].PuzzleType)
                    {
                        if (a < this.Continuous)
                        {
                            isContinuous = false;
                        }
                        break;
                    }
                    scope++;
                }

                // A longer run matches again from each later start that still has Continuous
                // tiles. With Continuous 3 and a row of AAAA, cells 0 to 3 get code g1, then cells
                // 1 to 3 get g2.
                if (isContinuous)
                {
                    SoundController.PlaySE(SEClips.CONCAT);
                    List<PuzzleItem> continuousItem = null;
                    if (iContinuousItems != null)
                    {
                        continuousItem = new List<PuzzleItem>();
                        iContinuousItems.Add(continuousItem);
                    }
                    int aGroupCode = CreateGroupCode();
                    for (int m = 0; m < scope; ++m)
                    {
                        this.PlaceObjects[index + m].MarkEnable();
                        this.PlaceObjects[index + m].GroupCode = aGroupCode;
                        if (continuousItem != null)
                        {
                            continuousItem.Add(this.PlaceObjects[index + m]);
                        }
                    }
                }
            }
        }

        // 2x2
        if(mHorizontalFirst)
        DetectRegularSquare(iContinuousItems);


        // The vertical pass is the same, stepping Width per row and ending at a change of column
        // X.
        for (int j = 0; j < this.Width; ++j)
        {
            for (int i = 0; i < this.Height; ++i)
            {
                bool isContinuous = true;
                int index = i * this.Width + j;
                int gridX = this.PlaceObjects[index].X;
                int scope = 0;
                for (int a = 0; a < this.Height; ++a)
                {
                    if (index + a * this.Width >= this.PlaceObjects.Length || gridX != this.PlaceObjects[index + a * this.Width].X)
                    {
                        if (a < this.Continuous)
                        {
                            isContinuous = false;
                        }
                        break;
                    }
                    else if (this.PlaceObjects[index + a * this.Width].State != PuzzleItem.PuzzleItemState.STAY)
                    {
                        if (a < this.Continuous)
                        {
                            isContinuous = false;
                        }
                        break;
                    }
                    else if (this.PlaceObjects[index].PuzzleType != this.PlaceObjects[index + a * this.Width].PuzzleType)
                    {
                        if (a < this.Continuous)
                        {
                            isContinuous = false;
                        }
                        break;
                    }
                    scope++;
                }

                if (isContinuous)
                {
                    int aGroupCode = CreateGroupCode();
                    List<PuzzleItem> continuousItem = null;
                    if (iContinuousItems != null)
                    {
                        continuousItem = new List<PuzzleItem>();
                        iContinuousItems.Add(continuousItem);
                    }
                    for (int a = 0; a < scope; ++a)
                    {
                        this.PlaceObjects[index + a * this.Width].MarkEnable();
                        this.PlaceObjects[index + a * this.Width].GroupCode = aGroupCode;
                        if (continuousItem != null)
                        {
                            continuousItem.Add(this.PlaceObjects[index + a * this.Width]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tags every 2x2 block of STAY tiles of one type. The top-left tile gets MarkEnable(2) and the
    /// others MarkEnable(0). The group list is stored as top-left, top-right, bottom-left,
    /// bottom-right, which is the order IsValidArray and IsSquareArray expect.
    /// </summary>
    private void DetectRegularSquare(List<List<PuzzleItem>> iContinuousItems)
    {
        // Both loops stop one short of the edge, so the right and lower neighbours always exist.
        for (int i = 0; i < this.Height - 1; ++i)
        {
            for (int j = 0; j < this.Width - 1; ++j)
            {
                int aIndex = i * this.Width + j;
                int bIndex = i * this.Width + j + 1;
                PuzzleItem aItem = PlaceObjects[aIndex];
                PuzzleItem bItem = PlaceObjects[bIndex];
                if (aItem.State == PuzzleItem.PuzzleItemState.STAY && bItem.State == PuzzleItem.PuzzleItemState.STAY
                  && PlaceObjects[aIndex + Width].State == PuzzleItem.PuzzleItemState.STAY
                  && PlaceObjects[bIndex + Width].State == PuzzleItem.PuzzleItemState.STAY
                  && aItem.PuzzleType == bItem.PuzzleType
                  && aItem.PuzzleType == PlaceObjects[aIndex + Width].PuzzleType
                  && aItem.PuzzleType == PlaceObjects[aIndex + Width + 1].PuzzleType)
                {
                    PlaceObjects[aIndex].MarkEnable(2);
                    PlaceObjects[bIndex].MarkEnable(0);
                    PlaceObjects[aIndex + Width].MarkEnable(0);
                    PlaceObjects[bIndex + Width].MarkEnable(0);

                    int aGroupCode = CreateGroupCode();
                    PlaceObjects[aIndex].GroupCode = aGroupCode;
                    PlaceObjects[bIndex].GroupCode = aGroupCode;
                    PlaceObjects[aIndex + Width].GroupCode = aGroupCode;
                    PlaceObjects[bIndex + Width].GroupCode = aGroupCode;

                    if (iContinuousItems != null)
                    {
                        List<PuzzleItem> squareItems = new List<PuzzleItem>();
                        squareItems.Add(PlaceObjects[aIndex]);
                        squareItems.Add(PlaceObjects[bIndex]);
                        squareItems.Add(PlaceObjects[aIndex + Width]);
                        squareItems.Add(PlaceObjects[bIndex + Width]);
                        iContinuousItems.Add(squareItems);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queues a cell for the next auto-emit round, skipping duplicates.
    /// </summary>
    private void AddAutoEmit(PuzzleItem aPuzzleItem, int index)
    {
        if (!this.mAutoEmits.Contains(index))
        {
            this.mAutoEmits.Add(index);
        }
    }

    /// <summary>
    /// Guard that makes a nested EmitContinuous call return false at once; the finally block always
    /// resets it.
    /// </summary>
    bool mEmitting = false;
   
    /// <summary>
    /// Emits the match through aTouchIndex and returns whether every emitted tile reported success.
    /// A master tile emits its 2x2 block. Otherwise it grows a run left and right through ACTIVE
    /// tiles of the same group, adds a vertical run when the horizontal one is too short, and emits
    /// once Continuous tiles are found. The affected columns, from the touched row to the bottom,
    /// are queued for auto-emit.
    /// </summary>
    private bool EmitContinuous(int aTouchIndex, bool autoEmit)
    {
        if (mEmitting)
            return false;

        try
        {
            mEmitting = true;
            int i = aTouchIndex / Width;
            int j = aTouchIndex % Width;

            // A manual tap discards the previous queue; chain emits add to it.
            if (!autoEmit)
            {
                mAutoEmits.Clear();
            }

            ArrayList continuousItemArray = new ArrayList();
            continuousItemArray.Add(aTouchIndex);
          
            // Each tile's state is saved before any emit.
            foreach (PuzzleItem item in PlaceObjects)
            {
                if (item != null)
                    item.SaveInformation();
            }

            PuzzleItem aItem = PlaceObjects[aTouchIndex];
            if (aItem.IsMaster)
            {
                // Master case: the tapped tile is treated as the top-left of its square. && stops
                // at the first failed Emit, so later tiles in the block are not emitted.
                bool isValid = PlaceObjects[aTouchIndex].Emit(mChainGroupCodes.Count)
                    && PlaceObjects[aTouchIndex + 1].Emit(mChainGroupCodes.Count)
                    && PlaceObjects[aTouchIndex + Width].Emit(mChainGroupCodes.Count)
                    && PlaceObjects[aTouchIndex + Width + 1].Emit(mChainGroupCodes.Count);

                AddAutoEmit(aItem, aTouchIndex);
                AddAutoEmit(aItem, aTouchIndex + 1);
                for (int m = i; m < this.Height; ++m)
                {
                    AddAutoEmit(aItem, j + this.Width * m);
                    AddAutoEmit(aItem, j + this.Width * m + 1);
                }

                // Only a manual tap records its group in the chain, and each group only once.
                // Combo UI shows only when the list already holds a group.
                if (!autoEmit && isValid && !mChainGroupCodes.Contains(aItem.GroupCode))
                {
                    if (mChainGroupCodes.Count != 0)
                    {
                        GUIFace.ShowCombo(mChainGroupCodes.Count);
                        PlayerController.SetComboCount(mChainGroupCodes.Count);
                    }
                    mChainGroupCodes.Add(aItem.GroupCode);
                }

                return isValid;
            }

            // Scans right. A missing or master neighbour is skipped and the scan moves on; the
            // first tile that fails CheckEmit ends the scan.
            for (int j2 = j; j2 < this.Width - 1; ++j2)
            {
                if (PlaceObjects[this.Width * i + j2] == null || PlaceObjects[this.Width * i + j2 + 1] == null)
                {
                    continue;
                }

                if (PlaceObjects[this.Width * i + j2 + 1].IsMaster)
                {
                    continue;
                }

                if (CheckEmit(PlaceObjects[this.Width * i + j2], PlaceObjects[this.Width * i + j2 + 1]))
                {
                    continuousItemArray.Add(this.Width * i + j2 + 1);
                    for (int m = i; m < this.Height; ++m)
                    {
                        AddAutoEmit(aItem, (this.Width * m) + j);
                        AddAutoEmit(aItem, (this.Width * m) + j2 + 1);
                    }
                }
                else
                {
                    break;
                }
            }

            // Same scan to the left.
            for (int j2 = j; j2 > 0; --j2)
            {
                if (PlaceObjects[this.Width * i + j2] == null || PlaceObjects[this.Width * i + j2 - 1] == null)
                {
                    continue;
                }
                if (PlaceObjects[this.Width * i + j2 - 1].IsMaster)
                {
                    continue;
                }

                if (CheckEmit(PlaceObjects[this.Width * i + j2], PlaceObjects[this.Width * i + j2 - 1]))
                {
                    continuousItemArray.Add(this.Width * i + j2 - 1);
                    for (int m = i; m < this.Height; ++m)
                    {
                        AddAutoEmit(aItem, (this.Width * m) + j);
                        AddAutoEmit(aItem, (this.Width * m) + j2 - 1);
                    }
                }
                else
                {
                    break;
                }
            }

            // Vertical growth runs only when the horizontal run is too short. aEmitHeight counts
            // the touched tile plus each match, and caps the downward scan at Height.
            if (continuousItemArray.Count < this.Continuous)
            {
                bool isExistContinuousVertical = false;
                bool isExistContinuousUp = false;
                int aEmitHeight = 1;
                for (int m = i; m > 0; --m)
                {
                    if (PlaceObjects[this.Width * m + j] == null)
                    {
                        continue;
                    }
                    if (PlaceObjects[this.Width * m + j - this.Width] == null)
                    {
                        continue;
                    }
                    if (PlaceObjects[this.Width * m + j - this.Width].IsMaster)
                    {
                        continue;
                    }

                    if (CheckEmit(PlaceObjects[this.Width * m + j], PlaceObjects[this.Width * m + j - this.Width]))
                    {
                        continuousItemArray.Add(this.Width * m + j - this.Width);
                        // Reaching row 0 from above marks the top as included. The downward loop
                        // does the same when the touched tile is in row 0.
                        if (m == 1)
                        {
                            isExistContinuousUp = true;
                        }
                        isExistContinuousVertical = true;
                        aEmitHeight++;
                    }
                    else
                    {
                        break;
                    }
                }
                for (int m = i; m < this.Height - 1; ++m)
                {
                    if (PlaceObjects[this.Width * m + j] == null)
                    {
                        continue;
                    }
                    if (PlaceObjects[this.Width * m + j + this.Width] == null)
                    {
                        continue;
                    }
                    if (PlaceObjects[this.Width * m + j + this.Width].IsMaster)
                    {
                        continue;
                    }

                    if (aEmitHeight < this.Height && CheckEmit(PlaceObjects[this.Width * m + j], PlaceObjects[this.Width * m + j + this.Width]))
                    {
                        continuousItemArray.Add(this.Width * m + j + this.Width);
                        isExistContinuousVertical = true;
                        if (m == 0)
                        {
                            isExistContinuousUp = true;
                        }
                        aEmitHeight++;
                    }
                    else
                    {
                        break;
                    }
                }

                // After a vertical match the whole column is queued from the bottom up, down to
                // row 0 if the top was reached and to row 1 otherwise.
                if (isExistContinuousVertical)
                {
                    int upperIndex = this.Height - 1;
                    while (upperIndex >= (isExistContinuousUp ? 0 : 1))
                    {
                        AddAutoEmit(aItem, (this.Width * upperIndex) + j);
                        upperIndex--;
                    }
                }
            }

            // count를 한번 더 확인하는 이유는 세로로 4개 이상 매칭되었을 경우
            if (continuousItemArray.Count >= this.Continuous)
            {
                bool isValid = true;
                // &= calls Emit on every tile, unlike the master case, even after one fails.
                for (int k = 0; k < continuousItemArray.Count; ++k)
                {
                    isValid &= this.PlaceObjects[(int)continuousItemArray[k]].Emit(mChainGroupCodes.Count);
                }

                if (!autoEmit && isValid && !mChainGroupCodes.Contains(aItem.GroupCode))
                {
                    if (mChainGroupCodes.Count != 0)
                    {
                        GUIFace.ShowCombo(mChainGroupCodes.Count);
                        PlayerController.SetComboCount(mChainGroupCodes.Count);
                    }
                    mChainGroupCodes.Add(aItem.GroupCode);
                }

                // The timer restarts on every attempt, so auto-emit waits another 0.5 s.
                mEmitTime = Time.time;
                return isValid;
            }

            mEmitTime = Time.time;
            return false;
        }
        finally
        {
            mEmitting = false;
        }
    }

    /// <summary>
    /// A neighbour joins the run only if it has the same type, is ACTIVE, carries the same group
    /// code, and does not have zero scale.
    /// </summary>
    private bool CheckEmit(PuzzleItem origin, PuzzleItem target)
    {
        return origin.PuzzleType == target.PuzzleType && target.State == PuzzleItem.PuzzleItemState.ACTIVE && origin.GroupCode == target.GroupCode &&
            target.transform.localScale != Vector3.zero;
    }

    private void TopToBlocks()
    {
        TopToBlocks(int.MinValue);
    }

    /// <summary>
    /// Per column, surviving tiles are packed toward row 0 in their old order, and new tiles fill
    /// the remaining rows from the bottom up, never of type notIndex. Example with Height 5: tiles
    /// in rows 1 and 3 move to rows 0 and 1, and rows 4, 3 and 2 get new tiles.
    /// </summary>
    private void TopToBlocks(int notIndex)
    {
        ArrayList gridItems = new ArrayList();
        for (int i = 0; i < this.Width; ++i)
        {
            gridItems.Clear();
            for (int j = 0; j < this.Height; ++j)
            {
                if (this.PlaceObjects[j * this.Width + i] != null)
                {
                    gridItems.Add(this.PlaceObjects[j * this.Width + i]);
                }
            }

            // Full columns are left alone, and an empty column gets Height new tiles.
            if (gridItems.Count > 0 && gridItems.Count < this.Height)
            {
                for (int j = 0; j < gridItems.Count; ++j)
                {
                    PuzzleItem aPuzzleItem = (PuzzleItem)gridItems[j];
                    this.MovePuzzleItemIndex(aPuzzleItem, j * this.Width + i);
                }

                int emptySpace = this.Height - gridItems.Count;

                for (int j = this.Height - 1; j > this.Height - 1 - emptySpace; --j)
                {
                    this.GetRandomTileWithIndex(j * this.Width + i, notIndex);
                }
            }
            else if (gridItems.Count == 0)
            {

                int emptySpace = this.Height - gridItems.Count;
                for (int j = this.Height - 1; j > this.Height - 1 - emptySpace; --j)
                {
                    this.GetRandomTileWithIndex(j * this.Width + i, notIndex);
                }
            }
        }

        // Runs after every column is refilled, so no cell is null here. Any moved tile whose group
        // no longer forms a valid line or square has all its group's tiles un-tagged.
        for (int i = 0; i < this.Width * this.Height; ++i)
        {
            List<PuzzleItem> items = FindItemByGroupCode(PlaceObjects[i].GroupCode);
            if (PlaceObjects[i] != null && PlaceObjects[i].IsPositionChanged && !IsValidArray(items))
            {
                foreach (PuzzleItem item in items)
                {
                    item.MarkDisable();
                }
            }
        }
    }

    /// <summary>
    /// Linear scan over all codes handed out. Codes start at 1 and are never reused; with codes 1,
    /// 2 and 5 the next is 6.
    /// </summary>
    private int CreateGroupCode()
    {
        int aGroupCode = 0;
        foreach (int aCode in mGroupCodes)
        {
            aGroupCode = Mathf.Max(aGroupCode, aCode);
        }
        ++aGroupCode;
        mGroupCodes.Add(aGroupCode);
        return aGroupCode;
    }

    /// <summary>
    /// int.MinValue means no group and yields an empty list; empty cells are skipped.
    /// </summary>
    public List<PuzzleItem> FindItemByGroupCode(int groupCode)
    {
        List<PuzzleItem> rtn = new List<PuzzleItem>();
        if (groupCode == int.MinValue)
        {
            return rtn;
        }
        foreach (PuzzleItem item in PlaceObjects)
        {
            if (item != null)
            {
                if (item.GroupCode != int.MinValue && item.GroupCode == groupCode)
                {
                    rtn.Add(item);
                }
            }
        }
        return rtn;
    }

    /// <summary>
    /// True when the group has at least Continuous tiles and they all share the first tile's row or
    /// column, or when four tiles form a square in top-left, top-right, bottom-left, bottom-right
    /// order.
    /// </summary>
    private bool IsValidArray(List<PuzzleItem> items)
    {
        if (items.Count < Continuous)
        {
            return false;
        }

        PuzzleItem prev = null;
        bool yCheck = true;
        bool xCheck = true;
        foreach (PuzzleItem item in items)
        {
            if (prev != null)
            {
                yCheck = yCheck && (item.Y == prev.Y);
                xCheck = xCheck && (item.X == prev.X);
            }
            else
            {
                prev = item;
            }
        }

        bool isSquare = false;

        if (items.Count == 4)
        {
            isSquare = items[0].Y == items[1].Y && items[0].X == items[2].X &&
                       items[2].Y == items[3].Y && items[1].X == items[3].X;
        }

        return yCheck || xCheck || isSquare;
    }

    /// <summary>
    /// True for at least Continuous tiles that all share one row; xCheck is computed but not
    /// returned.
    /// </summary>
    public bool IsHorizontalArray(List<PuzzleItem> items)
    {
        if (items.Count < Continuous)
        {
            return false;
        }

        PuzzleItem prev = null;
        bool yCheck = true;
        bool xCheck = true;
        foreach (PuzzleItem item in items)
        {
            if (prev != null)
            {
                yCheck = yCheck && (item.Y == prev.Y);
                xCheck = xCheck && (item.X == prev.X);
            }
            prev = item;
        }
        return yCheck;
    }

    /// <summary>
    /// True for at least Continuous tiles that all share the first tile's column.
    /// </summary>
    public bool IsVerticalArray(List<PuzzleItem> items)
    {
        if (items.Count < Continuous)
        {
            return false;
        }

        PuzzleItem prev = null;
        bool xCheck = true;
        foreach (PuzzleItem item in items)
        {
            if (prev != null)
            {
                xCheck &= (item.X == prev.X);
            }
            else
            {
                prev = item;
            }
        }
        return xCheck;
    }

    /// <summary>
    /// True only for exactly four tiles in top-left, top-right, bottom-left, bottom-right order,
    /// and only if Continuous is at most 4.
    /// </summary>
    public bool IsSquareArray(List<PuzzleItem> items)
    {
        if (items.Count < Continuous)
        {
            return false;
        }

        bool isSquare = false;

        if (items.Count == 4)
        {
            isSquare = items[0].Y == items[1].Y && items[0].X == items[2].X &&
                       items[2].Y == items[3].Y && items[1].X == items[3].X;
        }

        return isSquare;
    }
}
