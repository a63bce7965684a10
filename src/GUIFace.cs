/*
 * In-battle heads-up display: the start, clear, game-over and combo banners, the hero name, and
 * the item menu with its three item buttons. Awake stores the instance in sInstance and every
 * static method works through it, so none may be called before Awake. Item presses set
 * PuzzleGenerator.UseItem and lower ItemCount, then SyncItemCount greys out any button whose count
 * reached 0. A potion tutorial, driven by GameManager.ShowPotion, sets mPleaseClickPotion to hold
 * back the other buttons until the potion is pressed.
 */
using UnityEngine;

public class GUIFace : GUIPanel
{
    public static GUIFace sInstance;
    public exSpriteFont labelCombo;
    public exSpriteFont labelStrength;

    public GameObject startUI;
    public GameObject clearUI;
    public GameObject comboUI;
    public GameObject gameoverUI;
    public GameObject menuUI;
    public GameObject HeroName;
    public GameObject Warning;
    public GameObject Items;
    public GameObject MenuButton;
    public GameObject ItemBlock;

    public exSpriteFont labelHeroName;
    public exSpriteFont[] ItemCountList;
    public GameObject Arrows;

    private bool mItemsShow;
    /// <summary>
    /// True while the potion tutorial waits for the potion button; it blocks the other item
    /// buttons, the menu toggle and the press effect.
    /// </summary>
    public bool mPleaseClickPotion;

    private void Awake()
    {
        sInstance = this;
    }

    private void Start()
    {
        // Start resets item state and then hides the HUD, which stays hidden until the Show
        // methods are called.
        Reset();
        Hide();
    }

    public static void Reset()
    {
        sInstance.mItemsShow = false;
        sInstance.Items.animation.Play("ItemsHide");
        sInstance.Arrows.SetActiveRecursively(false);
        sInstance.clearUI.SetActiveRecursively(false);
        sInstance.gameoverUI.SetActiveRecursively(false);
        sInstance.MenuButton.active = true;
        //ポーズ押した時に↓されてしまうので仕方なく
        sInstance.ItemBlock.SetActiveRecursively(true);
        //使ってしまったアイテムボタンをもとに戻す処理
        SyncItemCount();
    }

    public static void Hide()
    {
        sInstance.MenuButton.active = false;
        sInstance.ItemBlock.SetActiveRecursively(false);
        sInstance.comboUI.SetActiveRecursively(false);
        sInstance.startUI.SetActiveRecursively(false);
        sInstance.HeroName.SetActiveRecursively(false);
    }

    public static void SyncItemCount()
    {
        // Slots 0 to 2 on screen map to potion, bomb and colour change.
        SyncItemButton(0, ItemType.POTION);
        SyncItemButton(1, ItemType.BOMB);
        SyncItemButton(2, ItemType.CHANGE_COLOR);
    }

    public static void SyncItemButton(int iItemIndex, ItemType iItemType)
    {
        sInstance.ItemCountList[iItemIndex].text = PlayerController.sInstance.ItemCount[(int)iItemType].ToString();
        // The count label is a child of its button, so its parent is the button to enable or
        // disable.
        Transform button = sInstance.ItemCountList[iItemIndex].transform.parent;
        // At 0 the button turns dark, is tagged ButtonDisable, which GUIController ignores, and
        // loses its collider so raycasts miss it; otherwise it returns to the 0.5 grey that
        // GUIController uses for a released button.
        if(PlayerController.sInstance.ItemCount[(int)iItemType] == 0)
        {
            button.renderer.material.SetColor("_Color", new Color(0.3f, 0.3f, 0.3f, 1f));
            button.tag = "ButtonDisable";
            button.collider.enabled = false;
        }
        else
        {
            button.renderer.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1f));
            button.tag = "Button";
            button.collider.enabled = true;
        }
    }

    private static void ShowHero()
    {
        sInstance.HeroName.SetActiveRecursively(true);
        // Wraps the stage number into the range 1 to MAX_STAGE_COUNT. A remainder of 0 maps to MAX_STAGE_COUNT.
        int stageNum = (StageController.sInstance.Stage + 1) % PlayerController.MAX_STAGE_COUNT;
        stageNum = (stageNum == 0 ? PlayerController.MAX_STAGE_COUNT : stageNum);
        // The name is three strings joined: a head, the per-stage entry padded to three digits
        // ("HERO_007" for stage 7) and a foot; the empty argument arrays leave the head and foot
        // keys unchanged.
        string heroName = GameString.GetString(string.Format("HERO_HEAD",
                                                              new object[]
                                                              {
            
                                                              })) +
                          GameString.GetString(string.Format("HERO_{0:000}",
                                                             new object[]
                                                             {
            stageNum,
                                                            })) +
                          GameString.GetString(string.Format("HERO_FOOT",
                                                             new object[]
                                                             {
           
                                                              }));
        Debug.Log(heroName);
        sInstance.labelHeroName.text = heroName;
        Debug.Log(string.Format("HERO_{0:000}",
                             new object[]
                             {
            stageNum
                            }));
    }

    public static void ShowStart()
    {
        sInstance.startUI.SetActiveRecursively(true);
        sInstance.startUI.animation.Play();
        // The hero name shows only when no turn message is to be shown.
        if(GameManager.sInstance.ShowTurnMessage == false)
        {
            ShowHero();
        }
    }

    public static void ShowClear()
    {
        sInstance.comboUI.SetActiveRecursively(false);
        SoundController.PlaySE(SEClips.WIN);
        sInstance.clearUI.active = true;
        sInstance.clearUI.GetComponent<ClearMessage>().Emit();
    }

    public static void ShowGameOver()
    {
        SoundController.PlaySE(SEClips.BOYOYON);
        sInstance.gameoverUI.SetActiveRecursively(true);
    }

    public static void HideGameOver()
    {
        sInstance.gameoverUI.SetActiveRecursively(false);
    }

    public static void HideClear()
    {
        sInstance.clearUI.SetActiveRecursively(false);
    }

    public static void ShowWarning()
    {
        sInstance.Warning.SetActiveRecursively(true);
    }

    public static void SyncStageWaru()
    {
    }

    public static void ShowCombo(int iComboIndex)
    {
        // The label shows iComboIndex + 1, and strength is shown as iComboIndex * 3. Index 2 gives combo 3 and
        // strength 6.
        sInstance.labelCombo.text = (iComboIndex + 1).ToString();
        sInstance.labelStrength.text = (iComboIndex * 3).ToString();
        // The first show blends in the combo animation; a combo while it is already visible
        // replays the retry clip.
        if(sInstance.comboUI.active == false)
        {
            sInstance.comboUI.SetActiveRecursively(true);
            sInstance.comboUI.animation.Blend("AnimateCombo");
        }
        else
        {
            sInstance.comboUI.animation.Play("AnimateComboRetry");
        }
    }

    public void ToggleMenus()
    {
        // Presses are ignored while the show or hide animation runs, so the two can't interrupt
        // each other.
        if(Items.animation.isPlaying)
        {
            return;
        }
        
        if(mItemsShow == false)
        {
            mItemsShow = true;
            Items.animation.Play("ItemsShow");
            if(GameManager.sInstance.ShowPotion)
            {
                if(PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow != null)
                {
                    mPleaseClickPotion = true;
                    // The arrow moves to a fixed spot, and DisablePotionTutorial runs three
                    // seconds later, ending the tutorial if ShowPotion is still set.
                    PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow.transform.position = new Vector3(-108f, 330f, -700f);
                }
                Invoke("DisablePotionTutorial", 3f);
            }
        }
        else
        {
            mItemsShow = false;
            Items.animation.Play("ItemsHide");
        }
    }

    public void DisablePotionTutorial()
    {
        if(GameManager.sInstance.ShowPotion)
        {
            // Removes the arrow, clears both tutorial flags and turns the puzzle item colliders
            // back on.
            Destroy(PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow);
            GameManager.sInstance.ShowPotion = false;
            mPleaseClickPotion = false;
            PlayerController.sInstance.PuzzleGenerator.SetItemCollider(true);
        }
    }

    public override void OnButtonPressed(Transform iTransform)
    {
        if(iTransform.name.StartsWith("Item") && PlayerController.sInstance.PuzzleGenerator.UseItem == ItemType.NONE && !mPleaseClickPotion)
        {
            // The press effect is a copy of the pressed button without its first child, played
            // with AnimateScaleAlpha one unit nearer the camera and destroyed by AnimationHelper
            // when the clip ends.
            GameObject miniMenu = (GameObject)Instantiate(iTransform.gameObject);
            Destroy(miniMenu.transform.GetChild(0).gameObject);
            miniMenu.AddComponent(typeof(Animation));
            miniMenu.animation.AddClip((AnimationClip)Resources.Load("AnimateScaleAlpha"), "AnimateScaleAlpha");
            miniMenu.animation.Play("AnimateScaleAlpha");
            miniMenu.transform.position = iTransform.position + Vector3.back * 1f;
            miniMenu.AddComponent<AnimationHelper>().Finish = AnimationHelper.ANIMATION_FINISH.DESTROY;
        }

        if(iTransform.name == "MenuOpen" && !mPleaseClickPotion)
        {
            ToggleMenus();
        }

        // The click plays for every press, including ones the checks below turn away.
        SoundController.PlaySE(SEClips.CLICK);

        // Pause opens only when no potion arrow exists.
        if(iTransform.name == "Menu" && PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow == null)
        {
            GUIPanelManager.Show("PausePanel");
        }

        // The potion is not blocked by mPleaseClickPotion, as it is the button the tutorial waits
        // for; only one item can be pending at a time, since each needs UseItem to be NONE.
        if(iTransform.name == "Item_001" && PlayerController.sInstance.PuzzleGenerator.UseItem == ItemType.NONE)
        {
            PlayerController.sInstance.WallGenerator.ShowHealthBar();
            PlayerController.sInstance.PuzzleGenerator.UseItem = ItemType.POTION;
            PlayerController.sInstance.ItemCount[(int)ItemType.POTION]--;

            if(GameManager.sInstance.ShowPotion)
            {
                if(PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow != null)
                {
                    // In the tutorial the arrow moves 20 right and 20 down from its parent;
                    // outside it, the old message box is replaced by a step message for the item.
                    PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow.transform.position = new Vector3(PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow.transform.parent.position.x + 20f, PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow.transform.parent.position.y - 20f, -600f);
                }
                mPleaseClickPotion = false;
            }
            else
            {
                Destroy(PlayerController.sInstance.PuzzleGenerator.MessageBox);
                PlayerController.sInstance.PuzzleGenerator.MessageBox = (GameObject)Instantiate(Resources.Load("StepMessage"));
                PlayerController.sInstance.PuzzleGenerator.MessageBox.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("ITEM_USE_001");
            }
            Arrows.SetActiveRecursively(true);
            // Counts drop without a zero check here; SyncItemCount disables the button once one
            // hits 0, so it can't be pressed again.
            SyncItemCount();
        }

        // A bomb also needs no spatial bomb already in play.
        if(iTransform.name == "Item_002" && PlayerController.sInstance.PuzzleGenerator.UseItem == ItemType.NONE && !mPleaseClickPotion && PlayerController.sInstance.PuzzleGenerator.mSpatialBomb == null)
        {
            PlayerController.sInstance.PuzzleGenerator.UseItem = ItemType.BOMB;
            PlayerController.sInstance.ItemCount[(int)ItemType.BOMB]--;
            if(!GameManager.sInstance.ShowPotion)
            {
                Destroy(PlayerController.sInstance.PuzzleGenerator.MessageBox);
                PlayerController.sInstance.PuzzleGenerator.MessageBox = (GameObject)Instantiate(Resources.Load("StepMessage"));
                PlayerController.sInstance.PuzzleGenerator.MessageBox.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("ITEM_USE_002");
            }
            SyncItemCount();
        }

        if(iTransform.name == "Item_003" && PlayerController.sInstance.PuzzleGenerator.UseItem == ItemType.NONE && !mPleaseClickPotion)
        {
            // Every placed item is marked disabled before colour change is armed; null slots are
            // skipped.
            foreach(PuzzleItem puzzleItem in PlayerController.sInstance.PuzzleGenerator.PlaceObjects)
            {
                if(puzzleItem != null)
                {
                    puzzleItem.MarkDisable();
                }
            }
            PlayerController.sInstance.PuzzleGenerator.UseItem = ItemType.CHANGE_COLOR;
            PlayerController.sInstance.ItemCount[(int)ItemType.CHANGE_COLOR]--;

            SyncItemCount();
        }
    }
}
