/*
 * Holds the battle's scene references and the flags and tables its coroutines share. Start
 * registers the partner click and runs State_Init, which is tied to the object's life through
 * CancelWith. Other handlers receive animation events through EventManager and queue them in
 * receivedAnimAtkEvent. Coroutines such as State_PartnerSkillAttackMob poll that list once per
 * frame and remove what they consume. OnDestroy saves a running ads countdown, kills the stored
 * coroutine handles and unregisters the handlers from the persistent EventManager.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's core: the scene references, the state the other pieces share, the life cycle, Setup
/// of an area and the handlers State_Init registers.
/// </summary>
public partial class BattleScene : MonoBehaviour
{
    /// <summary>
    /// Keys into GameObjectPoolManager; DropOutSp uses the SP coin key.
    /// </summary>
    public const string KEY_BATLE_DAMAGE_TEXT = "battle_damage_text";
    public const string KEY_BATLE_ELEMENT_INHABIT_EFFECT = "battle_element_inhabit_effect";
    public const string KEY_BATLE_DROPOUT_SP = "battle_dropout_sp";
    const string PLAYER_PREFS_BG_ID = "senia_hometop_bg_id";
    const string PLAYER_PREFS_CHARA_ID = "senia_hometop_chara_id";
    /// <summary>
    /// OnDestroy stores the remaining ads countdown under this key while the countdown is running.
    /// </summary>
    const string SENIA_ADS_WAITTIME = "senia_ads_waittime";
    const string SOUNDFX_SWORD_CRI = "sword_cri";

    /// <summary>
    /// Set by the scene lines. In Battle, characterControllerBase is Senia, spOffset is SpCoin, and
    /// the two effect fields are DamageEffect and ElementInhabitEffect.
    /// </summary>
    public CharacterControllerBase characterControllerBase;
    public FairyAnimController fairyAnimController;
    public RealmFinder realmFinder;
    public GameObject offsetSenia;
    public Transform partnerOffset;
    public GameObject sceneCameraBackOffset;
    public GameObject mobOffset;
    public Transform mobGroup;
    public Transform canvasBack;
    public Transform spOffset;
    public Image imageFadeinout;
    public GameObject battleDamageEffect;
    public GameObject battleElementInhabitEffect;
    public bool enablePlayRun = true;

    /// <summary>
    /// isPartnerAttackMob stays true while a partner skill attack runs, so a second click is
    /// refused. isShowMobDie guards against starting a second death show for the same mob.
    /// </summary>
    bool canAttackMob, isSkillAttackMob, isTapAttackMob, isFairyAttackMob, isPartnerAttackMob;
    bool isShowMobDie, isShowNextPhaseMob, isShowingQuestClear, isShowEventTouch, isPause, isBattleScene;
    bool isMoveBattleBgLocalX, isDodgeSuccess, breakCurrentSkill, forceSkillCri, showDebugUI;
    bool enableMoonMoon, tutorialMoonMoon, enableSkill01ChainSkill02, enableSkill02ChainSkill01;
    bool alreadyGetItemAndWeapon, dropAdsChest;
    int currentAreaID, areaGroupNum, currentParnerTotalAtk;
    int currentTapCombo = 1;
    float criCoolDownSkill4Time, criSubCooldownTime, subAtkPen, currentAdsWaitTime;
    /// <summary>
    /// Hit multipliers taken from the SkillMultiple and PartnerAtkMultiple event arguments. 1 is a
    /// plain hit, and the partner factor goes back to 1 when its attack ends.
    /// </summary>
    float currentComboSkillFactor = 1f, currentPartnerComboSkillFactor = 1f;

    AreaTable areaTable;
    Dictionary<int, AreaData> areaDicTable;
    MobGroupTable mobGroupTable;
    Dictionary<int, MobData> mobTable;
    Dictionary<int, MobStatsData> mobStatsTable;
    Dictionary<int, CharacterData> characterTable;
    SkillTable skillTable;
    Dictionary<int, ItemData> itemTable;
    Dictionary<int, WeaponData> weaponTable;
    DropgroupTable dropgroupTable;
    Dictionary<int, PartnerData> partnerTable;
    PartnerRankupTable partnerRankupTable;
    IndexSetTable indexSetTable;

    SeniaCharacterData currentPlayerCharacterData;
    SkillData currentSkillData;
    PartnerData currentPartnerData;
    BattleMobData currentBattleMobData;
    PartnerAnimController currentPartnerAnimController;
    DynamicBackground currentBG;
    string currentBgName;
    /// <summary>
    /// Handlers append events and coroutines take them out with Remove, which drops only the first
    /// match. Two PartnerAtkMultiple events that arrive in one frame are therefore handled on two
    /// frames.
    /// </summary>
    List<BattleAnimEvent> receivedAnimAtkEvent = new List<BattleAnimEvent>();
    Dictionary<string, GameObject> dicPreloadMob = new Dictionary<string, GameObject>();
    GameObject[] listBattleCamera;
    GameObject retireUI;
    Vector3 tmpSeniaOffsetPos, tmpPartnerOffsetPos;

    /// <summary>
    /// Handles are kept so OnDestroy can kill coroutines started without CancelWith. The countdown
    /// handle's IsValid also tells whether the countdown is running.
    /// </summary>
    CoroutineHandle coroutineAutoAttackMob, coroutineSkillEffectAttackMob, coroutineStartCountdownAdsChest;
    CoroutineHandle coroutineStartRevertMp, coroutineStatePartnerAttackMob;

    void Start()
    {
        isBattleScene = true;
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleClickPartner, OnBattleClickPartner);
        // CancelWith(gameObject) ends State_Init when this object is destroyed.
        Timing.RunCoroutine(State_Init().CancelWith(gameObject));
    }

    void OnDestroy()
    {
        isBattleScene = false;
        // Checked before the kills below, so the remaining time is stored only while the countdown
        // runs.
        if (coroutineStartCountdownAdsChest.IsValid)
        {
            PlayerPrefs.SetFloat(SENIA_ADS_WAITTIME, currentAdsWaitTime);
        }
        Timing.KillCoroutines(coroutineStartCountdownAdsChest);
        // The timed partner attack is started without CancelWith, so this kill is what stops it
        // with the scene.
        Timing.KillCoroutines(coroutineAutoAttackMob);
        Timing.KillCoroutines(coroutineSkillEffectAttackMob);
        Timing.KillCoroutines(coroutineStartRevertMp);
        Timing.KillCoroutines(coroutineStatePartnerAttackMob);

        // EventManager survives scene loads. Without these calls its lists would keep callbacks
        // into this destroyed component.
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleCharAnimEvent, OnCharAnimEvent);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobAnimEvent, OnMobAnimEvent);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattlePauseEvent, OnBattlePauseEvent);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleFairyAttack, OnBattleFairyAttack);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleFairyRecoverHp, OnBattleFairyRecoverHp);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleGetExp, OnBattleGetExp);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiClickSkillBtn, OnBattleClickSkillBtn);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleBossAtk, OnBattleBossAtk);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UI_OpenMissionUI, OnOpenMissionUI);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleJumpToBossArea, OnBattleJumpToBossArea);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.RetireUiBossBtn, OnBattleRetireBoss);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.ContinueUiBossBtn, OnBattleContinueBoss);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiClickEventTouchUI, OnClickEventTouch);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiClickRetireBossBtn, OnClickMenuUiRetireBoss);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleFadeInOutEffect, OnBattleFadeInOutEffect);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobFlee, OnBattleMobFlee);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.SetCurrentPartner, OnSetCurrentPartner);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleJumpToRealmArea, OnBattleJumpToRealmArea);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdatePartnerSkillBuff, OnUpdatePartnerTotalAtk);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateSkillRune, OnUpdateSkillRune);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.SettingsEnableMoonMoon, OnSettingsEnableMoonMoon);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleDropOutAdsSp, OnBattleDropOutAdsSp);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.StartCountdownAdsChest, OnStartCountdownAdsChest);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.TutorialEvent, OnStartCheckTutorialEvent);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleShowQuestClearComplete, OnShowQuestClearComplete);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleClickPartner, OnBattleClickPartner);
    }

    /// <summary>
    /// Enters an area: its wave count, the realm finder, the area's music, the partners' attack,
    /// the fairy's show/hide cycle (hidden when a map is left), then the mob models of its map and
    /// the background.
    /// </summary>
    public void Setup(int areaId)
    {
        Debug.Log("Setup: areaId=" + areaId);
        currentAreaID = areaId;
        // areaId must be a key of areaDicTable, or the Dictionary indexer throws. The wave count
        // is looked up by the area's mapid.
        areaGroupNum = areaTable.GetAreaGroupNum(areaDicTable[currentAreaID].mapid);
        GetQuestCompleteList();
        realmFinder.Setup();
        realmFinder.OnRealmAcitve(currentAreaID);
        OnUpdatePartnerTotalAtk();
        fairyAnimController.ShowFairy();
        SoundManager.instance.PlayBgm(areaDicTable[currentAreaID].bgmName, 1f, true);
        // The preload runs as a coroutine, so Setup returns before the mob models are loaded.
        Timing.RunCoroutine(State_PreloadMobResource().CancelWith(gameObject));
    }

    void ClearPreloadMobResource()
    {
        // Destroy runs on each value first and Clear comes after, since clearing the dictionary
        // inside its own foreach would throw.
        foreach (GameObject go in dicPreloadMob.Values)
        {
            Destroy(go);
        }
        dicPreloadMob.Clear();
    }

    /// <summary>
    /// Clears currentBattleMobData, which State_LoadMob waits to see set again.
    /// </summary>
    void DestroyCurrentBattleMob()
    {
        // A second call finds null and does nothing.
        if (currentBattleMobData != null)
        {
            // Destroys mob_offset, the object holding the mob, not only its data.
            Destroy(currentBattleMobData.mob_offset);
            currentBattleMobData = null;
        }
    }

    /// <summary>
    /// The mob's SP goes to the player at once; its sp_num coins then fly to the counter, each
    /// carrying sp. A fairy hit on an immortal realm boss uses the partners' fairy SP bonus.
    /// </summary>
    void DropOutSp(bool isFairy = false)
    {
        // Coin value is the mob's sp times a partner multiplier, truncated: sp 10 at 1.25 gives
        // 12.
        long sp = (long)(currentBattleMobData.sp * (isFairy ? characterControllerBase.PartnerFairySP : characterControllerBase.PartnerSP));
        // The full amount is credited before any coin spawns; with 12 a coin and sp_num 3, SP
        // rises by 36 and three coins each carry 12.
        SeniaPlayerData.instance.SP += sp * currentBattleMobData.sp_num;
        Debug.Log("DropOutSp: sp=" + sp + " x" + currentBattleMobData.sp_num + ", SP=" + SeniaPlayerData.instance.SP);
        for (int i = 0; i < currentBattleMobData.sp_num; i++)
        {
            GameObjectPoolData goData = GameObjectPoolManager.instance.EnableGameObject(KEY_BATLE_DROPOUT_SP, spOffset.gameObject);
            goData.go.transform.position = currentBattleMobData.transform.position;
            goData.go.GetComponent<CoinDropout>().Setup(sp, goData);
            // Coins cycle through three clips by index: 0, 1, 2, 0, and so on.
            int hash = i % 3 == 0 ? HASH_ANIM_COIN_0 : (i % 3 == 1 ? HASH_ANIM_COIN_1 : HASH_ANIM_COIN_2);
            goData.go.GetComponent<Animator>().Play(hash, 0, 0f);
        }
    }

    /// <summary>
    /// Rolls the mob's drop groups (its first-drop groups on its first kill) into the bag. x is
    /// nonzero when a partner card dropped, y when a weapon did.
    /// </summary>
    Vector2 DropItemAndWeapon()
    {
        Vector2 dropCheck = Vector2.zero;
        // IsNoFirstDrop true means the regular groups; false means the first-kill groups.
        int[] dropGroupId = SeniaPlayerData.instance.IsNoFirstDrop(currentBattleMobData.mobid) ?
            currentBattleMobData.dropGroupId : currentBattleMobData.dropGroupIdFirst;
        foreach (DropgroupData data in dropgroupTable.GetDropgroupDataListByDropGroupId(dropGroupId, characterControllerBase.PartnerCardDrop))
        {
            Debug.Log("DropItemAndWeapon: type=" + data.type + ", itemId=" + data.itemId + ", count=" + data.count);
            if (data.type == DropgroupType.item)
            {
                SeniaPlayerData.instance.AddItemCount(data.itemId, data.count);
                // Only the last card id dropped stays in x; the weapon id in y is treated the same
                // way.
                if (itemTable[data.itemId].category == ItemCategory.card) dropCheck.x = data.itemId;
            }
            else if (data.type == DropgroupType.weapon)
            {
                for (int i = 0; i < data.count; i++) SeniaPlayerData.instance.AddWeapon(data.itemId);
                dropCheck.y = data.itemId;
            }
        }
        // Set even when the roll yields nothing.
        alreadyGetItemAndWeapon = true;
        return dropCheck;
    }

    /// <summary>
    /// The chest counts as picked up at once: the menu's ads button comes on.
    /// </summary>
    void DropAdsChest()
    {
        Debug.Log("DropAdsChest");
        // Clearing the flag means one drop flag grants the chest once.
        dropAdsChest = false;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableAdsBtn);
    }

    /// <summary>
    /// args: the BattleAnimEvent, then the multiple-hit factor for SkillMultiple.
    /// </summary>
    void OnCharAnimEvent(params object[] args)
    {
        BattleAnimEvent animEvent = (BattleAnimEvent)args[0];
        if (animEvent == BattleAnimEvent.SkillMultiple && args.Length > 1)
        {
            // args[1] must be a boxed float; a boxed int would throw InvalidCastException on this
            // unboxing.
            currentComboSkillFactor = (float)args[1];
        }
        receivedAnimAtkEvent.Add(animEvent);
    }

    void OnMobAnimEvent(params object[] args)
    {
        BattleAnimEvent animEvent = (BattleAnimEvent)args[0];
        if (animEvent == BattleAnimEvent.PartnerAtkMultiple && args.Length > 1)
        {
            currentPartnerComboSkillFactor = (float)args[1];
        }
        receivedAnimAtkEvent.Add(animEvent);
    }

    void OnBattlePauseEvent(params object[] args)
    {
        // The argument reads as "running": sending false pauses, sending true resumes.
        isPause = !(bool)args[0];
    }

    void OnBattleGetExp(params object[] args)
    {
        UpdateCharacterExpUI();
    }

    void OnBattleClickSkillBtn(params object[] args)
    {
        Debug.Log("OnBattleClickSkillBtn: skillBtnIndex=" + args[0] + ", battleTP=" + characterControllerBase.battleTP);
        OnBattleSkillBtnClicked((int)args[0]);
    }

    /// <summary>
    /// The partner skill button: the partner attacks at once, in place of its timed attack.
    /// </summary>
    void OnBattleClickPartner(params object[] args)
    {
        // Refused while mobs can't be attacked, while paused, while a partner attack is already
        // running, or when there is no partner or no mob.
        if (!canAttackMob || isPause || isPartnerAttackMob || currentPartnerAnimController == null || currentBattleMobData == null)
        {
            return;
        }
        Timing.RunCoroutine(State_PartnerSkillAttackMob().CancelWith(gameObject));
    }

    /// <summary>
    /// Bosses hold their attacks and the mob its death check from BattlePartnerAttackStart to
    /// BattlePartnerAttackEnd, which also starts the button's cooldown. The timed attacks start
    /// over afterwards. As a skill start sends its button index, this sends the kill type.
    /// </summary>
    IEnumerator<float> State_PartnerSkillAttackMob()
    {
        isPartnerAttackMob = true;
        // The handle is killed and then reset to default so that IsValid reads false after the
        // loop. The timed partner attack then starts over unless something set the handle in the
        // meantime.
        Timing.KillCoroutines(coroutineStatePartnerAttackMob);
        coroutineStatePartnerAttackMob = new CoroutineHandle();
        // Sends PartnerKill (-3) as an int, in the slot where a skill start sends its button
        // index.
        EventManager.instance.SendEvent(EventManager.EventID.BattlePartnerAttackStart, (int)BattleMobDieType.PartnerKill);
        // Removes partner events left from an earlier attack, so they are not counted as hits of
        // this one.
        receivedAnimAtkEvent.RemoveAll(x => x == BattleAnimEvent.PartnerAtkMultiple || x == BattleAnimEvent.PartnerAtkEnd);
        currentPartnerAnimController.Attack();
        while (true)
        {
            // Remove runs first, so the event is consumed even when the mob is already dead or
            // gone.
            if (receivedAnimAtkEvent.Remove(BattleAnimEvent.PartnerAtkMultiple) && currentBattleMobData != null &&
                currentBattleMobData.currentHp > 0 && CalculatePartnerAtkDamage(currentPartnerComboSkillFactor) > 0)
            {
                EventManager.instance.SendEvent(EventManager.EventID.BattleMobHit);
            }
            // Stops at the partner's end event, at a death or phase show, or when the mob or the
            // partner disappears.
            if (receivedAnimAtkEvent.Remove(BattleAnimEvent.PartnerAtkEnd) || isShowMobDie || isShowNextPhaseMob ||
                currentBattleMobData == null || currentPartnerAnimController == null)
            {
                break;
            }
            yield return Timing.WaitForOneFrame;
        }
        currentPartnerComboSkillFactor = 1f;
        isPartnerAttackMob = false;
        EventManager.instance.SendEvent(EventManager.EventID.BattlePartnerAttackEnd);
        // Restarted without CancelWith; OnDestroy kills it through the stored handle.
        if (!coroutineStatePartnerAttackMob.IsValid && currentPartnerAnimController != null)
        {
            coroutineStatePartnerAttackMob = Timing.RunCoroutine(State_PartnerBuffAttackMob());
        }
        // A partner kill starts the death show unless a skill attack is running or the show has
        // already begun.
        if (currentBattleMobData != null && currentBattleMobData.currentHp <= 0 && !isShowMobDie && !isSkillAttackMob)
        {
            isShowMobDie = true;
            Timing.RunCoroutine(State_ShowMobDie(BattleMobDieType.PartnerKill).CancelWith(gameObject));
        }
    }

    /// <summary>
    /// args[0] is the boss's damage before the hero's defence; at 0 HP the retire window opens.
    /// </summary>
    void OnBattleBossAtk(params object[] args)
    {
        // Once HP is 0, later boss hits are ignored, so BattleCharacterDie is sent once per death.
        if (characterControllerBase.battleHP <= 0)
        {
            return;
        }
        // The damage is unboxed as a float and then truncated: 12.7 becomes 12.
        characterControllerBase.CalculateDamage((int)(float)args[0]);
        UpdateCharacterHpBar();
        if (characterControllerBase.battleHP <= 0)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattleCharacterDie);
            Timing.RunCoroutine(State_ShowPlayerDieUI());
        }
    }

    void OnOpenMissionUI(params object[] args)
    {
        Debug.LogWarning("OnOpenMissionUI: no mission window");
    }

    /// <summary>
    /// Leaves the area the hero stepped back to and walks on into the boss area.
    /// </summary>
    void OnBattleJumpToBossArea(params object[] args)
    {
        // Refused unless the jump is allowed and mobs can be attacked with no skill attack
        // running.
        if (!SeniaPlayerData.instance.CanJumpToBossArea || !canAttackMob || isSkillAttackMob)
        {
            return;
        }
        // The permission and the menu button are cleared first, so a second jump needs them
        // granted again.
        SeniaPlayerData.instance.CanJumpToBossArea = false;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableJumpToBossBtn, false);
        UpdateMobHpBar(false);
        DestroyCurrentBattleMob();
        Timing.RunCoroutine(State_GotoNextAreaPos());
    }

    /// <summary>
    /// Sent when the realm list closes: challenge now goes to the realm, later resumes the battle
    /// the realm discovery paused.
    /// </summary>
    void OnBattleJumpToRealmArea(params object[] args)
    {
        if (realmFinder.isChallenge)
        {
            Timing.RunCoroutine(State_GotoRealmScenePos());
        }
        else
        {
            // Declining resumes the battle by clearing the pause.
            isPause = false;
        }
    }

    void OnBattleDropOutAdsSp(params object[] args)
    {
        // args[0] must be a boxed int. It is added without any partner multiplier, and the menu is
        // then told to update.
        SeniaPlayerData.instance.SP += (int)args[0];
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSp);
    }
}
