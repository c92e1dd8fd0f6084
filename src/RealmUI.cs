/*
 * Shows a list of realms one at a time. Setup stores the list and index, reads that realm's end
 * time and restarts StartSetUIInfo. That coroutine fills the texts and stars, loads and centres
 * the boss, sets up the three reward icons, then updates a countdown every second until time runs
 * out. Arrow clicks cycle the index and rerun Setup without the find animation. In FIND mode,
 * animation events reveal the dots, the boss and the rewards. The challenge buttons send
 * RealmUIClose with a flag and the index, and challenging can first divert to a bag-space
 * purchase.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class RealmUI : ZalvanoUIBase {
    private const string L10N_UI_BAG_SPACE_ADD_MSG1 = "UI_BAG_SPACE_ADD_MSG1";
    private const string L10N_UI_BAG_SPACE_ADD_MSG2 = "UI_BAG_SPACE_ADD_MSG2";
    private const string L10N_UI_REALM_TEXT_DISAPPEAR = "UI_REALM_TEXT_DISAPPEAR";
    private const string UI_WEAPONICON_S = "WeaponIcon_S/ui_weaponicon_S2";
    private const string UI_ITEMICON = "ItemIcon/ui_itemicon";
    private const string UI_BATTLE = "Battle/";

    public enum AnimatorState { FIND, DEFAULT, ENTRY }
    private const int REWARD_MAX = 3;
    private AnimatorState m_state = AnimatorState.DEFAULT;
    public RealmItemIcon[] realmItemIcons = new RealmItemIcon[3];
    public RealmRandomDot[] dots = new RealmRandomDot[10];

    public Text realmName;
    public Text bossName;

    public Text spAmount;
    public Text textDisappear;

    public SpriteRenderer bossCopyBg;
    public SpriteRenderer aura;

    public Transform bossPos;

    public GameObject[] stars = new GameObject[5];

    private List<RealmData> m_realmDataList;
    private int m_nowIdx;

    public GameObject[] arrows = new GameObject[2];

    public Sprite[] auras = new Sprite[5];
    private GameObject bossPrefab;
    private int m_bossLoadId;

    public Animator animator;

    public GameObject fullInfoWindow;

    public RectTransform fullInfoBg;
    public Text fullInfoName;
    public Text fullInfoDesc;
    /// <summary>
    /// The info box is 446 wide and grows by 46 for each estimated description line on a base of
    /// 90. 410 is the width used to estimate lines.
    /// </summary>
    private float DESC_WIDTH = 446f;
    private float DESC_HEIGHT = 90f;
    private float DESC_HEIGHT_CUT = 410f;
    private float DESC_HEIGHT_ADD = 46f;
    
    private int LoadAmount;
    private MovementEffects.CoroutineHandle coroutineStartSetUIInfo;
    private long currentUnixTime;

    protected static readonly int HASH_IDLE = Animator.StringToHash("idle");
    private static readonly int HASH_FIND = Animator.StringToHash("anim_ui_realm_find");
    private static readonly int HASH_ARROW = Animator.StringToHash("anim_ui_realm_arrow");

    /// <summary>
    /// The argument is treated as an absolute Unix end time. The method returns empty once now is
    /// at or past it, and the countdown treats that as expiry. Example: 3725 seconds left gives 1
    /// hour, 2 minutes and 5 seconds.
    /// </summary>
    private string GetLeaveTime(long currentUnixTime)
    {
        var leaveTime = (currentUnixTime - SeniaPlayerData.GetUnixTimeNow);
        if(leaveTime > 0L)
        {
            var hours = (int)(leaveTime / 3600);
            var minutes = (int)(leaveTime / 60) - (hours * 60);
            var seconds = (int)(leaveTime % 60);

            return string.Format(LocalizationManager.instance.GetString(L10N_UI_REALM_TEXT_DISAPPEAR, true), hours, minutes, seconds);
        }

        return string.Empty;
    }

    /// <summary>
    /// p_nowIdx must be valid both for the list and for ListRealmRemainTime.
    /// </summary>
    public void Setup(List<RealmData> p_realmDataList, int p_nowIdx, AnimatorState p_state = AnimatorState.FIND) {
        m_realmDataList = p_realmDataList;
        m_nowIdx = p_nowIdx;

        m_state = p_state;

        LoadAmount = 0;

        currentUnixTime = SeniaPlayerData.instance.ListRealmRemainTime[p_nowIdx];

        // Stopping the previous coroutine ends its countdown, so only one loop writes
        // textDisappear and sends the timeout events.
        MovementEffects.Timing.KillCoroutines(coroutineStartSetUIInfo);
        // With one realm or none the arrows are hidden; nothing here turns them back on.
        if (p_realmDataList.Count <= 1) {
            for (int i = 0; i < this.arrows.Length; ++i) {
                arrows[i].SetActive(false);
            }
        }

        coroutineStartSetUIInfo = MovementEffects.Timing.RunCoroutine(StartSetUIInfo(m_realmDataList[m_nowIdx]));
    }
    
    IEnumerator<float> StartSetUIInfo(RealmData currentRealmData) {
        realmName.text = currentRealmData.realmName;
        bossName.text = currentRealmData.bossName;

        spAmount.text = currentRealmData.sp.ToString();

        // star must be 1 to 5 to index auras. Example: star 3 shows stars 0 to 2 and hides 3 and
        // 4.
        aura.sprite = auras[currentRealmData.star - 1];
        for (int i = 0; i < stars.Length; ++i) {
            stars[i].SetActive(currentRealmData.star - 1 < i ? false : true);
        }

        // The previous boss and reward icons are removed before the new realm loads.
        if (null != bossPrefab) {
            Object.Destroy(bossPrefab);
        }
        for (int i = 0; i < realmItemIcons.Length; ++i) {
            realmItemIcons[i].ClearImageObj();
        }

        // Incrementing the counter makes any load still pending from an earlier Setup call fail
        // the check below.
        int loadId = ++m_bossLoadId;
        ResourceManager.instance.Load(UI_BATTLE + currentRealmData.bossPrefab, (Object obj) => {
            // Only the most recently requested boss is shown.
            if (loadId != m_bossLoadId) {
                return;
            }

            var p = new Vector3(0f, 0f, 0f);

            var tempBossObj = Object.Instantiate(obj) as GameObject;
            tempBossObj.transform.SetParent(bossPos, false);
            SeniaUtility.SetAllGameObjectLayer(tempBossObj, bossPos.gameObject.layer);
            // realmUiOffset is read and then the battle component is removed, so the boss only
            // displays here.
            var boss = tempBossObj.GetComponent<BattleBossBase>();
            if (null != boss) {
                p = boss.realmUiOffset;
                Destroy(boss);
            }

            var sprite = tempBossObj.GetComponent<SpriteRenderer>();
            // The prefab's root must carry a SpriteRenderer.
            sprite.sortingOrder = 2;

            // 몸체가 화면 가운데에 오도록 함.
            bossPos.transform.localPosition = new Vector3(-sprite.transform.localPosition.x, -sprite.transform.localPosition.y, 0f) + p;

            // 뒷배경이 안보일 경우를 대비해 보조로 찍어주는 배경은 몬스터 위치에 찍어줌.
            bossCopyBg.transform.localPosition = new Vector3(sprite.transform.localPosition.x, sprite.transform.localPosition.y, 0f);
            bossCopyBg.sprite = sprite.sprite;
            bossCopyBg.flipX = sprite.flipX;
            bossCopyBg.transform.localScale = sprite.transform.localScale;

            bossPrefab = tempBossObj;

            // In FIND mode the boss stays hidden until the find animation calls OnBossImgActive.
            // Otherwise it is shown at once and the arrow animation starts.
            if (m_state == RealmUI.AnimatorState.FIND) {
                tempBossObj.SetActive(false);

                animator.Play(HASH_FIND);

            } else {
                OnBossImgActive();
                OnAnimationEnd();
            }
        });

        var table = TableManager.instance.GetLoadedTable<WeaponTable>("weapon");
        Dictionary<int, WeaponData> weaponTable = table.dicTableData;

        // The two 0.1 second waits delay reward setup by about 0.2 seconds after the boss load is
        // requested.
        yield return MovementEffects.Timing.WaitForSeconds(0.1f);

        var table2 = TableManager.instance.GetLoadedTable<ItemTable>("item");
        Dictionary<int, ItemData> itemTable = table2.dicTableData;

        yield return MovementEffects.Timing.WaitForSeconds(0.1f);

        // types and ids need at least REWARD_MAX entries, and every id must be in its table, or
        // the dictionary lookup throws.
        for (int i = 0; i < REWARD_MAX; ++i) {
            if (currentRealmData.types[i] == DropgroupType.weapon) {
                WeaponData w = weaponTable[currentRealmData.ids[i]];
                realmItemIcons[i].Setup(w, OnActiveSkillInfoWindow);
                if (m_state == AnimatorState.FIND) {
                    realmItemIcons[i].gameObject.SetActive(false);
                }
                // LoadAmount counts icons requested, not loads finished. The arrows accept clicks
                // once it reaches 3.
                LoadAmount += 1;
            } else {
                ItemData w = itemTable[currentRealmData.ids[i]];
                realmItemIcons[i].Setup(w, OnActiveSkillInfoWindow);
                if (m_state == AnimatorState.FIND) {
                    realmItemIcons[i].gameObject.SetActive(false);
                }
                LoadAmount += 1;
            }
        }
        // When the time left reaches empty, the realm is reported as timed out and closed without
        // a challenge, the boss is hidden and the window closes.
        while (true)
        {
            textDisappear.text = GetLeaveTime(currentUnixTime);
            if (textDisappear.text == string.Empty)
            {
                EventManager.instance.SendEvent(EventManager.EventID.RealmClearTimeOver);
                EventManager.instance.SendEvent(EventManager.EventID.RealmUIClose, false, m_nowIdx);
                bossPos.gameObject.SetActive(false);
                base.OnClickCloseBtn();
                yield break;
            }
            else
            {
                yield return MovementEffects.Timing.WaitForSeconds(1f);
            }
        }
    }

    public void OnClickLeftArrow() {
        if (this.LoadAmount != 3)
            return;

        // Wraps from the first realm to the last.
        if (this.m_nowIdx < 1)
            this.m_nowIdx = this.m_realmDataList.Count - 1;
        else {
            this.m_nowIdx--;
        }
        this.Setup(this.m_realmDataList, this.m_nowIdx, RealmUI.AnimatorState.DEFAULT);
    }

    public void OnClickRightArrow() {
        if (this.LoadAmount != 3)
            return;

        // Wraps from the last realm back to the first.
        if (this.m_nowIdx + 1 >= this.m_realmDataList.Count)
            this.m_nowIdx = 0;
        else {
            this.m_nowIdx++;
        }
        this.Setup(this.m_realmDataList, this.m_nowIdx, RealmUI.AnimatorState.DEFAULT);
    }

    public void OnClickChallengeNow() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        // If the bag needs more space, the purchase dialog opens instead and this window stays
        // open.
        if (SeniaPlayerData.instance.IsNeedAddBagSpace())
        {
            OnAddSpace();
            return;
        }

        // The countdown is stopped so it cannot send a second close event after this one.
        MovementEffects.Timing.KillCoroutines(coroutineStartSetUIInfo);
        EventManager.instance.SendEvent(EventManager.EventID.RealmUIClose, true, m_nowIdx);
        base.OnClickCloseBtn();
    }

    public void OnClickChallageLater() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        MovementEffects.Timing.KillCoroutines(coroutineStartSetUIInfo);
        EventManager.instance.SendEvent(EventManager.EventID.RealmUIClose, false, m_nowIdx);
        bossPos.gameObject.SetActive(false);

        // Starts the realm tutorial check as the window closes.
        MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.REALM));  // 튜토리얼 체크

        base.OnClickCloseBtn();
    }

    public void OnDotAnimationStart() {
        for (int i = 0; i < this.dots.Length; ++i) {
            // Each dot is sent 250 units out before its random scale, using i * 36 passed as
            // radians to Mathf.Cos and Mathf.Sin.
            this.dots[i].OnMove(250 * Mathf.Cos(i * 36), 250 * Mathf.Sin(i * 36));
        }
    }

    /// <summary>
    /// In FIND mode this is called from an animation event, otherwise directly after loading.
    /// bossPrefab must already be loaded.
    /// </summary>
    public void OnBossImgActive() {
        bossPrefab.SetActive(true);
        var an = bossPrefab.GetComponent<Animator>();
        an.Play(HASH_IDLE);
        bossPrefab.SetActive(true);
    }

    public void OnAnimationEnd() {
        this.animator.Play(HASH_ARROW);
    }

    /// <summary>
    /// Shows the reward slots that were hidden in FIND mode.
    /// </summary>
    public void OnRewardActiveFade() {
        for (int i = 0; i < realmItemIcons.Length; ++i) {
            RealmItemIcon ii = realmItemIcons[i];
            ii.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Every reward icon reports here: a press fills and sizes the window, a release hides it.
    /// Example: 2 estimated lines gives a height of 90 + 46 * 2 = 182.
    /// </summary>
    public void OnActiveSkillInfoWindow(bool active, string name, string desc, int idx) {
        if (active) {
            this.fullInfoName.text = name;
            this.fullInfoDesc.text = desc;
            this.fullInfoBg.sizeDelta = new Vector2(DESC_WIDTH, DESC_HEIGHT + DESC_HEIGHT_ADD * GetTextHeight(this.fullInfoDesc));
            this.fullInfoWindow.SetActive(true);
        }
        else {
            this.fullInfoWindow.SetActive(false);
        }
    }

    /// <summary>
    /// Estimates the line count by summing glyph advances at the font's size, dividing by 410 and
    /// rounding to nearest. Example: a total of 1000 gives (int)(0.5 + 2.44) = 2.
    /// </summary>
    private int GetTextHeight(Text p_text) {
        Text text = p_text;
        Font font = text.font;

        // Characters must be requested into the font texture before GetCharacterInfo returns their
        // metrics.
        font.RequestCharactersInTexture(text.text, font.fontSize, 0);
        float sum = 0f;

        foreach (char c in text.text) {
            font.GetCharacterInfo(c, out CharacterInfo info, font.fontSize);
            sum += info.advance;
        }

        return (int)(0.5f + sum / DESC_HEIGHT_CUT);
    }

    private void OnAddSpace()
    {
        // The dialog shows bagSpaceCost.y as the price, and its confirm button is disabled when
        // Violet is below that price. Cancel only turns the violet display back off.
        UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", (CommonCostInfoUI ui) => {
            EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, true);
            ui.Setup(string.Format(LocalizationManager.instance.GetString(L10N_UI_BAG_SPACE_ADD_MSG1, true), SeniaDefineScriptableObject.instance.bagSpaceCost.y), 
                null,
                AddSpaceBtnOkCb,
                () => { 
                Debug.Log("OnClickBtnCancel: cancel");
                EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
            });

            if (SeniaPlayerData.instance.Violet < (int)SeniaDefineScriptableObject.instance.bagSpaceCost.y)
            {
                ui.YesBtn.interactable = false;
            }
        });
    }

    /// <summary>
    /// Adds bagSpaceCost.x slots, deducts bagSpaceCost.y violet and reports the old and new
    /// capacity. Example: 40 slots with x = 10 reports 40 and 50.
    /// </summary>
    void AddSpaceBtnOkCb()
    {
        // 가방 공간 확장 요청
        int spaceOld = SeniaPlayerData.instance.bagSpace;
        SeniaPlayerData.instance.bagSpace += (int)SeniaDefineScriptableObject.instance.bagSpaceCost.x;
        SeniaPlayerData.instance.Violet -= (int)SeniaDefineScriptableObject.instance.bagSpaceCost.y;
        UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (CommonInfoUI ui) => {
            ui.Setup(string.Format(LocalizationManager.instance.GetString(L10N_UI_BAG_SPACE_ADD_MSG2, true), spaceOld, SeniaPlayerData.instance.bagSpace));       
        });

        // Sends the same false flag as the cancel path, turning off the violet display opened with
        // the dialog.
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
    }
}
