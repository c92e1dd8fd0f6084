/*
 * Runs the home screen. Setup loads a chain of data tables, restores the saved background and
 * character portrait from PlayerPrefs (or the table defaults), spawns them and fills the quest
 * progress label, then starts a once-a-second coroutine that recomputes BP and the countdown to
 * the next point. The buttons share the isClick latch: a tap is ignored while it is true, and the
 * latch is cleared in the callback of the UI being opened. Several buttons first check bag space
 * and open the expand-bag dialog instead. Events registered in OnEnable let the IndexSet screen
 * preview, commit or revert background and character choices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using GameStructure;
using GameDataEditor;

public class HomeTopUI : MonoBehaviour
{

    #region const

    // L10N
    private const string L10N_UI_HOME_TOP_BP_RECOVER = "UI_HOME_TOP_BP_RECOVER";
	/// <summary>
	/// Both keys are format strings: MSG1 receives the violet cost, and MSG2 receives the old and
	/// new bag sizes.
	/// </summary>
	private const string L10N_UI_BAG_SPACE_ADD_MSG1 = "UI_BAG_SPACE_ADD_MSG1";
	private const string L10N_UI_BAG_SPACE_ADD_MSG2 = "UI_BAG_SPACE_ADD_MSG2";
    private const string L10N_RANKING_LEVEL_LIMIT = "RANKING_LEVEL_LIMIT";

    // kind of cache
    private static readonly int HASH_ANIM_DIALOG_CLOSE = Animator.StringToHash("anim_ui_hometop_dialog_close");
    /// <summary>
    /// Hashes are computed once and passed to Animator.Play on dialogAnimator to open or close the
    /// speech bubble.
    /// </summary>
    private static readonly int HASH_ANIM_DIALOG_OPEN = Animator.StringToHash("anim_ui_hometop_dialog_open");

    // PlayerPrefs
    public const string PLAYER_PREFS_BG_ID = "senia_hometop_bg_id";
    /// <summary>
    /// These keys hold the committed background and character ids; OnRevertSettingEvent reads them
    /// back to undo a preview.
    /// </summary>
    public const string PLAYER_PREFS_CHARA_ID = "senia_hometop_chara_id";

    // game sound effects
    private const string SOUNDFX_BTN_SOUND_OPEN = "btn_open";
    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

    // game resource path
    private const string BG_PATH = "BattleBG/";
    /// <summary>
    /// The prefixes are prepended to an IndexSetData image name to form the path handed to
    /// ResourceManager.
    /// </summary>
    private const string CHARA_PATH = "Tachie/";

    // PlayerPrefs key
    private const string KEY_MAIN_STORY_UI_TAG = "senia_main_story_ui_tag";

    #endregion

    #region variable

    // objs
    public Transform BgPos;
    public Transform TachiePos;
    public RectTransform FadeBg;
	public Text textBpRecover;
    public Text textQuestProgress;
    public Text textCharaDialog;
    public Text textCharaDialogTemp;
    public GameObject[] objBP;
    public Material greyMaterial;
    public RectTransform[] needFadeObjs;
    public Animator dialogAnimator;
    /// <summary>
    /// This is the RectTransform of the dialogAnimator object, cached in Start and resized in
    /// StartPlayDialog to fit the text.
    /// </summary>
    private RectTransform dialogtBg;
    public GameObject ReturnBtn;

    /// <summary>
    /// The shared tap latch. It is public and starts true, so every button that checks it does
    /// nothing until it has been cleared.
    /// </summary>
    public bool isClick = true;

    // inner
    private Transform currentBg;
    /// <summary>
    /// The portrait now shown. It is swapped only when a cross-fade finishes and is destroyed when
    /// the screen reloads.
    /// </summary>
    private CharacterTachieController currentTachie;
    /// <summary>
    /// These ids are IndexSetTable keys. During a preview they can differ from the PlayerPrefs
    /// values until a revert event with false commits them.
    /// </summary>
    private int nowCharaId;
    private int nowBgId;

    public Text textNowBp;
    private CoroutineHandle coroutineStartUpdateBp;

    /// <summary>
    /// The flags are true while a locked, greyed preview is on screen. A request for the same id
    /// then reloads instead of returning early, and revert is forced to restore the saved ids.
    /// </summary>
    private bool charaLock = false;
    private bool bgLock = false;

    /// <summary>
    /// The array is indexed by the int value of a GameDifficulty taken from the progress loop in
    /// StartLoadHomeTopObjs.
    /// </summary>
    private string[] MainQuestState = new string[] { "- Normal Clear -", "- Hard Clear -", "- Nightmare Clear -" };

    /// <summary>
    /// Holds the weighted lines for the current character. UpdateCharaDialog refreshes the list and
    /// OnClickTachieBtn draws from it.
    /// </summary>
    private List<IndexDialogData> ListIndexDialogData = new List<IndexDialogData>();
    public float AnimDelayTime = 0.3f;

    /// <summary>
    /// The bubble height is 75 plus the text's preferred height, raised to at least 150. For
    /// example, 40 gives 150 and 120 gives 195; the width stays 445.
    /// </summary>
    private float defaultBgHeight = 75f;
    private float bgHeightMin = 150f;
    private float defaultBgWidth = 445f;

    /// <summary>
    /// Set false at the start of loading, and set true only once the portrait, which loads after
    /// the background, is in place.
    /// </summary>
    public bool isLoadingComplete { get; private set; }

    #endregion

    #region MonoBehaviour functions

    /// <summary>
    /// These four handlers are unregistered in OnDisable as the same pairs, so a disabled screen
    /// receives no settings, BP or tutorial events.
    /// </summary>
    private void OnEnable()
    {
        // register event
        EventManager.instance.RegisterEvent(EventManager.EventID.HomeTopChangeSetting, this.OnChangeSettingEvent);
        EventManager.instance.RegisterEvent(EventManager.EventID.HomeTopRevertSetting, this.OnRevertSettingEvent);
        EventManager.instance.RegisterEvent(EventManager.EventID.HomeTopUpdateBp, this.OnStartUpdateBp);
        EventManager.instance.RegisterEvent(EventManager.EventID.TutorialEvent, this.OnStartCheckTutorialEvent);
    }

    private void Start()
    {
        Debug.Log("!! HomeTopUI Start ======================");

        // StartPlayDialog resizes this bubble, so the cache must be filled before any dialog
        // plays.
        this.dialogtBg = this.dialogAnimator.GetComponent<RectTransform>();
    }

    private void OnDisable()
    {
        // stop coroutines
        Timing.KillCoroutines(this.coroutineStartUpdateBp);

        // unregister event
        EventManager.instance.UnRegisterEvent(EventManager.EventID.HomeTopChangeSetting, this.OnChangeSettingEvent);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.HomeTopRevertSetting, this.OnRevertSettingEvent);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.HomeTopUpdateBp, this.OnStartUpdateBp);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.TutorialEvent, this.OnStartCheckTutorialEvent);
    }

    #endregion

    #region outter call functions

    /// <summary>
    /// Starts the load coroutine on the Timing scheduler. Calling it again rebuilds the screen,
    /// because the load destroys the existing background and portrait first.
    /// </summary>
    public void Setup()
    {
        Timing.RunCoroutine(this.StartLoadHomeTopObjs());
    }

    /// <summary>
    /// idx is the index of the last line shown, starting at -1, and is used to avoid repeating that
    /// line. anim_mouthState is the resting mouth state restored when the typewriter effect ends.
    /// </summary>
    private int idx = -1;
    private string anim_mouthState = string.Empty;

    #region Coroutines

    /// <summary>
    /// 載入HomeTop資訊
    /// </summary>
    /// <returns></returns>
    private IEnumerator<float> StartLoadHomeTopObjs()
    {
        // Every table is loaded in turn and waited on. GetLoadedTable calls later in this method
        // and in the event handlers rely on these being loaded.
        Debug.Log("!$! HomeTopUI StartLoadHomeTopObjs ========");

        // delete obj
        if (null != currentBg)
        {
            // The old objects are destroyed so that a repeated Setup does not stack a second
            // background or portrait.
            Destroy(currentBg.gameObject);
        }
        if (null != currentTachie)
        {
            Destroy(currentTachie.gameObject);
        }

        // close floor lamp
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMapBtn, new object[] { false });

        // first wait
        isLoadingComplete = false;

        // start initial
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<MapTable>("map")));
        // Each load must finish before the next begins, because WaitUntilDone suspends this
        // coroutine until that table's loader completes.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<GodRealmTable>("godRealm")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<IndexSetTable>("indexSet")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<IndexDialogTable>("indexDialog")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ChapterTable>("chapter")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<SectionTable>("section")));

        // ranking
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<RankRewardTable>("rankReward")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<FlagTable>("flag")));

        // platinum
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<PlatinumTrialTable>("platinumTrial")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<PlatinumTrialRewardTable>("platinumTrial_reward")));

        // current data
        IndexSetTable indexTable = TableManager.instance.GetLoadedTable<IndexSetTable>("indexSet");
        // A missing key falls back to the table's default id. Writing the ids straight back
        // guarantees that the keys exist when OnRevertSettingEvent later reads them with no
        // default.
        nowBgId = PlayerPrefs.GetInt(PLAYER_PREFS_BG_ID, indexTable.GetDefaultBg().id);
        nowCharaId = PlayerPrefs.GetInt(PLAYER_PREFS_CHARA_ID, indexTable.GetDefaultChara().id);

        PlayerPrefs.SetInt(PLAYER_PREFS_BG_ID, this.nowBgId);
        PlayerPrefs.SetInt(PLAYER_PREFS_CHARA_ID, this.nowCharaId);

        // Both stored ids must be keys of the table for these lookups to succeed.
        IndexSetData nowBgData = indexTable.dicTableData[nowBgId];
        IndexSetData nowCharaData = indexTable.dicTableData[nowCharaId];

        // update chara dialog
        this.UpdateCharaDialog();

        // load bg
        ResourceManager.instance.LoadGameObject<Transform>(BG_PATH + nowBgData.image, (Transform p_bg) =>
        {
            // The portrait load is nested inside the background callback, so the background is
            // always parented first and the portrait second. The background is made the first
            // sibling so it draws behind the others under BgPos.
            p_bg.transform.SetParent(BgPos, false);
            p_bg.transform.SetAsFirstSibling();
            this.currentBg = p_bg;

            SoundManager.instance.PlayBgm(nowBgData.bgm, 1f, true);

            // load chara
            ResourceManager.instance.LoadGameObject<Transform>(CHARA_PATH + nowCharaData.image, (Transform p_tachie) =>
               {
                   p_tachie.transform.SetParent(TachiePos, false);
                   p_tachie.localPosition = nowCharaData.imageOffset;

                   this.currentTachie = p_tachie.GetComponent<CharacterTachieController>();

                   isLoadingComplete = true;
               });
        });

        #region button

        // clear info
        MapTable mapTable = TableManager.instance.GetLoadedTable<MapTable>("map");
        // ClearMap is a bit mask in which bit n marks map id n as cleared. The loop tests the last
        // map of each difficulty from Nightmare downward, and the first cleared one chooses the
        // label.
        long tempClearMap = SeniaPlayerData.instance.ClearMap;
        int tempSelectDif = 0;

        // The loop stops before Normal. For example, if Nightmare's last map is not cleared but
        // Hard's last map (say id 20) is, then flag = 1 << 20 matches and the label becomes
        // MainQuestState[(int)Hard]. If neither matches, the fixed fallback label stays.
        for (tempSelectDif = (int)GameDifficulty.Nightmare; tempSelectDif > (int)GameDifficulty.Normal; tempSelectDif--)
        {
            int tempMapId = mapTable.GetLastMapDataByDifficulty((GameDifficulty)tempSelectDif).mapid;
            long flag = 1;
            flag <<= tempMapId;
            if ((tempClearMap & flag) == flag)
            {
                this.textQuestProgress.text = this.MainQuestState[tempSelectDif];
                break;
            }
			else
			{
				this.textQuestProgress.text = "- 标准 -";
			}
        }

        // The return-to-battle button appears only when CurrentAreaID is zero or more.
        this.ReturnBtn.SetActive(SeniaPlayerData.instance.CurrentAreaID >= 0);

        #endregion

        // start UpdateBp
        this.OnStartUpdateBp();

        // wait for update UI
        yield return Timing.WaitForOneFrame;

        // One frame has passed since the texts were set, and only then does the tutorial system
        // learn that this UI has finished loading.
        TutorialManager.instance.TargetUIloadingComplete = true;
    }

    /// <summary>
    /// Also serves as the HomeTopUpdateBp event handler; args is ignored. Killing any running
    /// instance keeps a single BP ticker.
    /// </summary>
    private void OnStartUpdateBp(params object[] args)
    {
        if (this.coroutineStartUpdateBp.IsValid == true)
        {
            Timing.KillCoroutines(this.coroutineStartUpdateBp);
        }

        this.coroutineStartUpdateBp = Timing.RunCoroutine(this.StartUpdateBp());
    }

    /// <summary>
    /// Every second this shows the time until the next BP point and refreshes the BP count and
    /// icons.
    /// </summary>
    private IEnumerator<float> StartUpdateBp()
    {
        long tempTargetTime = this.GetSingleRecoverTime();
        long tempRestTime = 0;

        while (true)
        {
            // The target is recomputed on every tick, so the value set before the loop serves only
            // as an initial value.
            tempTargetTime = this.GetSingleRecoverTime();

            // Once the label's object is destroyed it compares equal to null, and the ticker then
            // ends.
            if (null == this.textBpRecover)
            {
                yield break;
            }

            tempRestTime = tempTargetTime - SeniaPlayerData.GetUnixTimeNow;
            if (tempRestTime > 0)
            {
                // For example, 3725 seconds left gives hour = 1, min = 62 - 60 = 2 and sec = 5,
                // and these are placed into the localized BP_RECOVER format.
                int hour = (int)((tempRestTime) / 3600);
                int min = (int)((tempRestTime) / 60) - hour * 60;
                int sec = (int)((tempRestTime) % 60);
                this.textBpRecover.text = string.Format(LocalizationManager.instance.GetString(L10N_UI_HOME_TOP_BP_RECOVER, false), hour, min, sec);
            }
            else
            {
                // With no time left (BP full or at a boundary), the countdown text is cleared.
                this.textBpRecover.text = string.Empty;
                tempTargetTime = this.GetSingleRecoverTime();
            }

            this.UpdateBpState();

            // wait 1 sec
            yield return Timing.WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// 此為目前BP補滿的下一個完成時間
    /// </summary>
    /// <returns></returns>
    private long GetSingleRecoverTime()
    {
        // BpRecoverTime is the unix time at which BP is full. The seconds left, modulo the
        // per-point interval, are the seconds until the next point. For example, with an interval
        // of 300 and 1000 seconds left, 1000 % 300 = 100, so the result is now + 100.
        long rest = (SeniaPlayerData.instance.BpRecoverTime - SeniaPlayerData.GetUnixTimeNow) % SeniaDefineScriptableObject.instance.bpRecoverTime;
        // A remainder of exactly 0 before full means a point has just arrived, so the next one is
        // a whole interval away. When BP is full the difference is zero or negative, C# % keeps
        // that sign, and the result is not after now.
        if (rest == 0 && SeniaPlayerData.GetUnixTimeNow < SeniaPlayerData.instance.BpRecoverTime)
        {
            rest = SeniaPlayerData.GetUnixTimeNow + SeniaDefineScriptableObject.instance.bpRecoverTime;
        }
        else
        {
            rest = rest + SeniaPlayerData.GetUnixTimeNow;
        }

        return rest;
    }

    /// <summary>
    /// Derives BP from the time left until full: BP is BP_MAX minus the smallest count of intervals
    /// that covers the remaining time.
    /// </summary>
    private void UpdateBpState()
    {
        long restTime = SeniaPlayerData.instance.BpRecoverTime - SeniaPlayerData.GetUnixTimeNow;

        int tempState = 0;
        if (restTime > 0)
        {
            // For example, with an interval of 300, 700 seconds left and BP_MAX 5, the tests run
            // 0, 300, 600, 900; 700 <= 900 at state 3, so BP = 2. If no state up to BP_MAX - 1
            // covers the remaining time, BP keeps its previous value.
            for (tempState = 0; tempState < SeniaPlayerData.instance.BP_MAX; tempState++)
            {
                if (restTime <= (SeniaDefineScriptableObject.instance.bpRecoverTime * tempState))
                {
                    SeniaPlayerData.instance.BP = SeniaPlayerData.instance.BP_MAX - tempState;

                    break;
                }
            }
        }
        else
        {
            SeniaPlayerData.instance.BP = SeniaPlayerData.instance.BP_MAX;
        }

        this.textNowBp.text = SeniaPlayerData.instance.BP.ToString();

        // Icon i is active when BP > i, so a BP of 2 lights the first two icons. objBP needs at
        // least bpMax entries.
        for (tempState = 0; tempState < SeniaDefineScriptableObject.instance.bpMax; tempState++)
        {
            this.objBP[tempState].SetActive(SeniaPlayerData.instance.BP > tempState);
        }
    }

    #endregion

    #endregion

    #region buttton functions

    /// <summary>
    /// Opens the main story screen on the difficulty tab stored in PlayerPrefs.
    /// </summary>
    public void OnClickMainQuestBtn()
    {
        Debug.Log("!! HomeTopUI OnClickMainQuestBtn ===============");

        // The sound plays before the bag check, and the latch is set only after it, so the
        // expand-bag path leaves taps enabled.
        if (this.isClick == true)
        {
            return;
        }

        // sound
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);

		// check bag space
		if (SeniaPlayerData.instance.IsNeedAddBagSpace() == true)
		{
			// When the bag needs more space, the cost dialog opens and the story screen does not.
			this.OnAddSpace();
			return;
		}

        // From here until the opened UI's callback, every other latched button ignores taps.
        this.isClick = true;

        // close sub
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);

        // open main story
        UIManager.instance.OpenUI<MainStoryUI>("UI/ui_mainStory", (MainStoryUI ui) =>
        {
            // The tab index is stored as an int (default 0) and cast to GameDifficulty for Setup.
            int tempTag = PlayerPrefs.GetInt(KEY_MAIN_STORY_UI_TAG, 0);
            ui.Setup((GameDifficulty)tempTag);

            this.isClick = false;
        }, UIManager.TransferEffect.FADE);
    }

    public void OnClickEternalRealmBtn()
    {   
        if (this.isClick == true)
        {
            return;
        }

        // sound
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);

        // check bag space
		if (SeniaPlayerData.instance.IsNeedAddBagSpace() == true)
		{
			this.OnAddSpace();
			return;
		}

        // level limit
        if (SeniaPlayerData.instance.GetCurrentCharacterData().Level < 40)
        {
            // Characters below level 40 get an info dialog only; the latch is not set, so other
            // buttons still respond.
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (CommonInfoUI ui) =>
             {
                 ui.Setup(LocalizationManager.instance.GetString(L10N_RANKING_LEVEL_LIMIT, false), null, null, null);
             }, UIManager.TransferEffect.FADE);

            return;
        }

        this.isClick = true;

        // close sub
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);

        // open eternal realm
        UIManager.instance.OpenUI<RankingTopUI>("UI/ui_rankingTop", (RankingTopUI ui) =>
           {
               // The manager's isActive is cleared before the ranking screen is set up.
               RankingManager.instance.isActive = false;

               // The entry state follows player progress: no rank id means creating one, an id
               // with no flag means choosing a flag, and otherwise the day-change check runs.
               if (SeniaPlayerData.instance.RankId == string.Empty)
               {
                   ui.Setup(RankingTopUI.RankingCheckState.CreateID);
               }
               else if (SeniaPlayerData.instance.RankFlag == string.Empty)
               {
                   ui.Setup(RankingTopUI.RankingCheckState.SelectFlag);
               }
               else
               {
                   ui.Setup(RankingTopUI.RankingCheckState.DayChangeCheck);
               }

               this.isClick = false;

           }, UIManager.TransferEffect.FADE);
    }

    /// <summary>
    /// Uses the same sequence as the other destination buttons: latch, sound, bag check, close sub
    /// menus, then open with a fade.
    /// </summary>
    public void OnClickTheFieldOfGodBtn()
    {
        if (this.isClick == true)
        {
            return;
        }

        // sound
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);

        // check bag space
        if (SeniaPlayerData.instance.IsNeedAddBagSpace() == true)
        {
            this.OnAddSpace();
            return;
        }

        this.isClick = true;

        // close sub
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);

        // open field of god
        UIManager.instance.OpenUI<FieldOfGodUI>("UI/ui_field_of_god", (FieldOfGodUI ui) =>
        {
            ui.Setup();

            this.isClick = false;
        }, UIManager.TransferEffect.FADE);
    }

    /// <summary>
    /// Opens the character and background picker. The home widgets are hidden first, and
    /// OnIndexSetUICloseCb restores them when the picker closes.
    /// </summary>
    public void OnClickcChangeSettingBtn()
    {
        Debug.Log("!! HomeTopUI OnClickcChangeSettingBtn =======================");

        if (this.isClick == true)
        {
            return;
        }

        this.isClick = true;

        // sound
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);

        // close sub
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);

        this.dialogAnimator.Play(HASH_ANIM_DIALOG_CLOSE);
        this.textCharaDialog.text = string.Empty;

        // Each listed object fades to transparent over 0.3 seconds; OnIndexSetUICloseCb fades the
        // same list back to 1 over the same time.
        for (int tempState = 0; tempState < this.needFadeObjs.Length; tempState++)
        {
            LeanTween.alpha(this.needFadeObjs[tempState], 0f, 0.3f);
        }
        this.textNowBp.gameObject.SetActive(false);
        this.textQuestProgress.gameObject.SetActive(false);

        UIManager.instance.OpenUI<IndexSetUI>("UI/ui_index_set", (IndexSetUI ui) =>
           {
               // The picker opens on the character tab with the current ids, and it receives the
               // callback that restores the home widgets.
               ui.Setup(IndexSetTable.IndexSetType.chara, this.nowBgId, this.nowCharaId, this.OnIndexSetUICloseCb);

               this.isClick = false;
           }, UIManager.TransferEffect.FADE);
    }

    /// <summary>
    /// Callback for closing Home Top UI by dragging the IndexSet window
    /// </summary>
    public delegate void OnCloseHomeUICallback();

    /// <summary>
    /// This function is called when the IndexSet windows is closed by dragging or returning from the next window.
    /// </summary>
    public void OnIndexSetUICloseCb()
    {
        // Undoes the hiding in OnClickcChangeSettingBtn: the same objects fade back in and the BP
        // and quest texts return.
        for (int tempState = 0; tempState < this.needFadeObjs.Length; tempState++)
        {
            LeanTween.alpha(this.needFadeObjs[tempState], 1f, 0.3f);
        }
        this.textNowBp.gameObject.SetActive(true);
        this.textQuestProgress.gameObject.SetActive(true);
    }

    public void OnClickcReviewStoryBtn()
    {
        Debug.Log("!! HomeTopUI OnClickcReviewStoryBtn =================");

        if (this.isClick)
        {
            return;
        }

        GGManager.Log("回顾页面");
        GGManager.showAD(6);

        this.isClick = true;

        // sound
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);

        // close sub
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);

        // Open the Story Review page
        UIManager.instance.OpenUI<StoryReviewUI>("UI/ui_story_review", (StoryReviewUI ui) =>
           {
               this.isClick = false;

               ui.Setup(ChapterTable.Tab.main);
           }, UIManager.TransferEffect.FADE);
    }

    /// <summary>
    /// Click function for Trade button
    /// </summary>
    public void OnClickTradeBtn()
    {
        // Trade needs no bag check; the latch is cleared before the screen's Setup runs.
        if (this.isClick == true)
        {
            return;
        }

        this.isClick = true;

        // sound
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);

        // close sub
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);

        // open trade
        UIManager.instance.OpenUI<TradeUI>("UI/ui_trade", (TradeUI ui) =>
        {
            this.isClick = false;

            ui.Setup();
        }, UIManager.TransferEffect.FADE);
    }

    /// <summary>
    /// Fades FadeBg to opaque over 0.2 seconds, then loads the battle scene and records the
    /// RETURN_BATTLE tutorial step. The latch is not used here.
    /// </summary>
    public void OnClickReturnBattleBtn()
    {
        if (this.isClick == true)
        {
            return;
        }

        // sound
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);

		// check bag space
		if (SeniaPlayerData.instance.IsNeedAddBagSpace() == true)
		{
			this.OnAddSpace();
			return;
		}

        // The scene change waits for the fade's completion callback, so the screen is covered
        // before the loading UI appears.
        LeanTween.alpha(this.FadeBg, 1f, 0.2f).setOnComplete(() =>
        {
            Timing.RunCoroutine(this.StartChangeScene());

            // tutorial
            TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.RETURN_BATTLE);
        });
    }

    /// <summary>
    /// on clcik tachie event
    /// change dieloge
    /// </summary>
    public void OnClickTachieBtn()
    {
        // Picks a weighted random line for the portrait and plays it; OnTypewriterEffectEnd clears
        // the latch when the text finishes.
        if (this.isClick == true)
        {
            return;
        }

        this.isClick = true;

        // close sub
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);

        // sound
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        int tempState = 0;
        int tempWeight = 0;
        int tempWeightMax = 0;
        IndexDialogData tempSelectData = null;

        // The total weight sets the range for the draw. Index 0 is read unconditionally below, so
        // the list must hold at least one line.
        for (tempState = 0; tempState < this.ListIndexDialogData.Count; tempState++)
        {
            tempWeightMax = tempWeightMax + this.ListIndexDialogData[tempState].weight;
        }

        // Random.Range with ints excludes the maximum, so the draw lies between 1 and the total
        // weight inclusive.
        int rand = Random.Range(1, tempWeightMax + 1);
        tempSelectData = this.ListIndexDialogData[0];

        for (tempState = 0; tempState < this.ListIndexDialogData.Count; tempState++)
        {
            tempWeight = tempWeight + this.ListIndexDialogData[tempState].weight;
            if (tempWeight >= rand)
            {
                if (idx == tempState)
                {
                    continue;
                }
                else
                {
                    this.idx = tempState;
                    tempSelectData = this.ListIndexDialogData[tempState];
                    break;
                }
            }
        }

        // start play dialog
        Timing.RunCoroutine(this.StartPlayDialog(tempSelectData));
    }

    /// <summary>
    /// Opens the bubble, waits AnimDelayTime for the open animation, sets the eye and talking-mouth
    /// states, then types the text.
    /// </summary>
    private IEnumerator<float> StartPlayDialog(IndexDialogData p_targetData)
    {
        this.dialogAnimator.Play(HASH_ANIM_DIALOG_OPEN);

        // delay by the specified time
        yield return Timing.WaitForSeconds(this.AnimDelayTime);

        // play tachie animation
        this.currentTachie.SetAnimatorState(p_targetData.anim_eye, false);
        this.currentTachie.SetAnimatorState(p_targetData.anim_mouth_speak, false);
        this.anim_mouthState = p_targetData.anim_mouth;

        // show text
		if (p_targetData.text == "0")
        {
            // A text of "0" stands for a line with no words. The temp text keeps the previous
            // line, so the bubble keeps that line's size.
            this.textCharaDialog.text = null;
        }
        else
        {
            // Table text holds a literal backslash followed by n, which is turned into a real line
            // break. The hidden temp copy is used to measure preferredHeight for the bubble.
            this.textCharaDialog.text = p_targetData.text.Replace("\\n", "\n");
            this.textCharaDialogTemp.text = this.textCharaDialog.text;
        }

        // change dialog width,height
        float tmpHeight = this.defaultBgHeight + this.textCharaDialogTemp.preferredHeight;
        // The bubble never shrinks below bgHeightMin, however short the text.
        if (tmpHeight < bgHeightMin)
        {
            tmpHeight = bgHeightMin;
        }
        this.dialogtBg.sizeDelta = new Vector2(defaultBgWidth, tmpHeight);

        // typewriter effect
        SeniaTypewriterEffect typeWriter = this.textCharaDialog.GetComponent<SeniaTypewriterEffect>();
        // The end callback returns the mouth to rest and releases the latch set by
        // OnClickTachieBtn.
        typeWriter.StartEffect(this.OnTypewriterEffectEnd);
    }

    private void OnTypewriterEffectEnd()
    {
        // Puts the portrait's mouth in the resting state recorded in StartPlayDialog.
        this.currentTachie.SetAnimatorState(this.anim_mouthState, false);

        // reset click latch
        this.isClick = false;
    }

    /// <summary>
    /// The loading UI must finish opening before the scene switches to Battle.
    /// </summary>
    private IEnumerator<float> StartChangeScene()
    {
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI(false)));

        SceneManager.instance.ChangeScene("Battle", null);
    }

    #endregion

    #region inner functions

    /// <summary>
    /// 根據換裝設定讀取角色的臺詞清單
    /// </summary>
    private void UpdateCharaDialog()
    {
        // Reloads the lines for nowCharaId, so nowCharaId must already hold the new id. It also
        // closes and empties the bubble so no old character's line stays on screen.
        IndexDialogTable indexDialog = TableManager.instance.GetLoadedTable<IndexDialogTable>("indexDialog");

        // Called at load and whenever a character change is committed.
        this.ListIndexDialogData = indexDialog.GetSelectDialogDataList(this.nowCharaId);

        this.dialogAnimator.Play(HASH_ANIM_DIALOG_CLOSE);
        this.textCharaDialog.text = string.Empty;
    }

    #endregion

    #region event functions

    /// <summary>
    /// event - update setting(chara & bg)
    /// </summary>
    /// <param name="args"></param>
    private void OnChangeSettingEvent(params object[] args)
    {
        // args[0] is the IndexSetTable id and args[1] says whether the item is locked. The row's
        // type decides whether the portrait or the background is replaced.
        int id = (int)args[0];
        bool isLock = (bool)args[1];

        IndexSetTable indexSetTable = TableManager.instance.GetLoadedTable<IndexSetTable>("indexSet");

        IndexSetData tempSetData = indexSetTable.dicTableData[id];

        switch (tempSetData.type)
        {
            case IndexSetTable.IndexSetType.defaultChara:
            case IndexSetTable.IndexSetType.chara:
                // The same id is skipped unless a locked preview is showing, in which case the
                // model is reloaded so the grey preview is replaced.
                if (this.charaLock == false && this.nowCharaId == id)
                {
                    return;
                }

                ResourceManager.instance.LoadGameObject<Transform>(CHARA_PATH + tempSetData.image, (Transform p_tachie) =>
                {
                    // get all image
                    foreach (Image image in p_tachie.GetComponentsInChildren<Image>())
                    {
                        // A locked item is shown in greyMaterial as a preview only: charaLock is
                        // set and nowCharaId stays unchanged.
                        if (isLock == true)
                        {
                            image.material = this.greyMaterial;

                            this.charaLock = true;
                        }
                        
                        // invsible before setup position, or the pic will flash
                        image.color = new Color(1f, 1f, 1f, 0f);
                    }

                    // change chara obj
                    p_tachie.transform.SetParent(this.TachiePos, false);
                    // The new portrait is parented with alpha 0 on every Image and then faded in,
                    // which prevents a visible jump before imageOffset is applied.
                    p_tachie.localPosition = tempSetData.imageOffset;

                    // update info
                    if (isLock == false)
                    {
                        // Only an unlocked choice is committed, and only in memory; PlayerPrefs
                        // changes on a revert event with false.
                        this.nowCharaId = id;
						this.charaLock = false;

						this.UpdateCharaDialog();
                    }

                    // fade in/out
                    LeanTween.alpha(p_tachie.GetComponent<RectTransform>(), 1f, 0.3f);
                    // The old portrait fades out as the new one fades in, and currentTachie is
                    // reassigned only after the fade completes.
                    LeanTween.alpha(this.currentTachie.GetComponent<RectTransform>(), 0f, 0.3f).setOnComplete(() =>
                    {
                        Destroy(this.currentTachie.gameObject);
                        this.currentTachie = p_tachie.GetComponent<CharacterTachieController>();
                    });
                });
                break;
            case IndexSetTable.IndexSetType.defaultBg:
            case IndexSetTable.IndexSetType.background:
                // Same skip rule as for the character, based on bgLock and nowBgId.
                if (this.bgLock == false && this.nowBgId == id)
                {
                    return;
                }

                ResourceManager.instance.LoadGameObject<Transform>(BG_PATH + tempSetData.image, (Transform p_bg) =>
                {
                    // get all image
                    foreach (Image image in p_bg.GetComponentsInChildren<Image>())
                    {
                        if (isLock == true)
                        {
                            image.material = this.greyMaterial;

                            this.bgLock = true;
                        }

                        // invsible before setup position, or the pic will flash
                        image.color = new Color(1f, 1f, 1f, 0f);
                    }

                    // change bg obj
                    p_bg.transform.SetParent(this.BgPos, false);
                    // Kept as the first child so the background draws behind the other children of
                    // BgPos.
                    p_bg.transform.SetAsFirstSibling();

                    // update info
                    if (isLock == false)
                    {
                        this.nowBgId = id;
						this.bgLock = false;
                    }

                    // fade in/out
                    LeanTween.alpha(p_bg.GetComponent<RectTransform>(), 1f, 0.3f);
                    // After the fade the old background is destroyed and the new one becomes
                    // currentBg, which the next change will fade out.
                    LeanTween.alpha(this.currentBg.GetComponent<RectTransform>(), 0f, 0.3f).setOnComplete(() =>
                        {
                            Destroy(this.currentBg.gameObject);
                            this.currentBg = p_bg;
                        });

                    // change bgm
                    SoundManager.instance.PlayBgm(tempSetData.bgm, 1f, false);
                });
                break;
        }
    }

    /// <summary>
    /// event - revert setting
    /// </summary>
    /// <param name="args"></param>
    private void OnRevertSettingEvent(params object[] args)
    {
        // args[0] true means discard the preview. An active lock forces a revert, because a greyed
        // locked item can never be committed.
        bool tempBoolean = (bool)args[0];
        if (this.charaLock == true || this.bgLock == true)
        {
            tempBoolean = true;
        }

        if (tempBoolean == true)
        {
            // Reapplies the saved ids through the normal change path. Each id is routed by its
            // table type, so the order of the two calls does not matter.
            this.OnChangeSettingEvent(PlayerPrefs.GetInt(PLAYER_PREFS_BG_ID), false);
            this.OnChangeSettingEvent(PlayerPrefs.GetInt(PLAYER_PREFS_CHARA_ID), false);
        }
        else
        {
            // Commits the ids now shown as the saved choice, so the next Setup or revert restores
            // them.
            PlayerPrefs.SetInt(PLAYER_PREFS_BG_ID, this.nowBgId);
            PlayerPrefs.SetInt(PLAYER_PREFS_CHARA_ID, this.nowCharaId);

            // On this branch no lock is active and the ids match the displayed ones, so these
            // calls return at the same-id check.
            this.OnChangeSettingEvent(this.nowBgId, false);
            this.OnChangeSettingEvent(this.nowCharaId, false);

            // log
            ZalvanoAnalyticsManager.LogHometop("background", this.nowBgId.ToString());
            // The committed background and character ids are recorded with the analytics manager.
            ZalvanoAnalyticsManager.LogHometop("chara", this.nowCharaId.ToString());
        }
    }

    /// <summary>
    /// 確認是否需要觸發過場事件
    /// </summary>
    /// <param name="args"></param>
    private void OnStartCheckTutorialEvent(params object[] args)
    {
        TutorialManager.TUTORIAL_STATE idx = (TutorialManager.TUTORIAL_STATE)args[0];

        switch (idx)
        {
            case TutorialManager.TUTORIAL_STATE.HOME_TOP_QUEST:

                break;
        }
    }

    /// <summary>
    /// 背包空間擴充
    /// </summary>
    private void OnAddSpace()
    {
        // Shows the bag-expansion offer with its violet cost, along with the violet amount bar,
        // which the cancel callback hides again.
        UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", (CommonCostInfoUI ui) =>
        {
			// show property - Violet information bar here
			EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, new object[]{true});
			
            // bagSpaceCost.y is the violet price and is placed into MSG1; AddSpaceBtnOkCb performs
            // the purchase.
            ui.Setup(string.Format(LocalizationManager.instance.GetString(L10N_UI_BAG_SPACE_ADD_MSG1, true), SeniaDefineScriptableObject.instance.bagSpaceCost.y),
                null, this.AddSpaceBtnOkCb,
                () => {
                    Debug.Log("OnClickBtnCancel: cancel");
					// hide property - Violet information bar here
					EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, new object[]{false});
					
                });

            // check info
            if (SeniaPlayerData.instance.Violet < (int)SeniaDefineScriptableObject.instance.bagSpaceCost.y)
            {
                // The confirm button is disabled when the player holds fewer violet than the
                // price.
                ui.YesBtn.interactable = false;
            }

        }, UIManager.TransferEffect.FADE);
    }

    /// <summary>
    /// Performs the purchase: adds bagSpaceCost.x slots, deducts bagSpaceCost.y violet, reports the
    /// change and hides the violet bar.
    /// </summary>
    private void AddSpaceBtnOkCb()
    {
        // add space
        int spaceOld = SeniaPlayerData.instance.bagSpace;
        // For example, with 100 slots and a cost of (20, 50), the bag becomes 120 slots and violet
        // drops by 50.
        SeniaPlayerData.instance.bagSpace = SeniaPlayerData.instance.bagSpace + (int)SeniaDefineScriptableObject.instance.bagSpaceCost.x;

        // cost
        SeniaPlayerData.instance.Violet -= (int)SeniaDefineScriptableObject.instance.bagSpaceCost.y;

		UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (CommonInfoUI ui) =>
		{
            string tempInfo = string.Empty;
            // spaceOld was captured before the addition, so the message shows the size before and
            // after, such as 100 and 120.
            tempInfo = string.Format(LocalizationManager.instance.GetString(L10N_UI_BAG_SPACE_ADD_MSG2, true), spaceOld, SeniaPlayerData.instance.bagSpace);
            
			ui.Setup(tempInfo, null, null, null);
		}, UIManager.TransferEffect.FADE);
		
		// hide property - Violet information bar here
		EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, new object[]{false});
    }

    #endregion
}
