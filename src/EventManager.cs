/*
 * Passes game events by id between objects that hold no references to each other. The instance
 * getter creates the manager on first use. Awake makes it survive scene loads and destroys any
 * second copy. Callbacks are kept per id in registration order, and SendEvent calls them in that
 * order with the sender's arguments. Listeners must unregister themselves, as BattleScene's
 * OnDestroy does, because the manager outlives scenes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton that passes game events by EventID: listeners register a callback, and
/// SendEvent calls every callback registered for that id with the arguments it was given.
/// </summary>
public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Values follow declaration order from 0, so inserting a member renumbers every member after
    /// it.
    /// </summary>
    public enum EventID
    {
        ActiveWeaponUIInfoWindow,
        AddSpace,
        BattleBossAtk,
        BattleCameraBlur,
        BattleCameraFocusIn,
        BattleCameraFocusNone,
        BattleCameraFocusOut,
        BattleCharAnimEvent,
        BattleCharacterContinue,
        BattleCharacterDie,
        BattleClickPartner,
        BattleDropOutAdsSp,
        BattleFadeInOutEffect,
        BattleFairyAttack,
        BattleFairyRecoverHp,
        BattleGetExp,
        BattleJumpToBossArea,
        BattleJumpToRealmArea,
        BattleMobAnimEvent,
        BattleMobBlockCheckDie,
        BattleMobDie,
        BattleMobFlee,
        BattleMobFleeTime,
        BattleMobHit,
        BattlePartnerAttackEnd,
        BattlePartnerAttackStart,
        BattlePauseEvent,
        BattleShakeCameraEvent,
        BattleShowQuestClear,
        BattleShowQuestClearComplete,
        BattleSkillEnd,
        BattleSkillStart,
        BattleTapAttack,
        CanvasMenuHomeTopVer,
        ChangeTimeScale,
        ChangeWeapon,
        CharacterDodgeAtk,
        CharacterLevelup,
        CloseBossSkillEffectUI,
        ContinueUiBossBtn,
        DestroyParticle,
        EnhanceWeapon,
        EquipUiDragingStop,
        EvoWeapon,
        HomeTopChangeSetting,
        HomeTopRevertSetting,
        HomeTopUpdateBp,
        InstantiateParticle,
        LogUISetMessage,
        MenuBtnLock,
        MenuBtnUnlock,
        MenuMainBtnShowPartner,
        MenuUiClickEscape,
        MenuUiClickEventTouchUI,
        MenuUiClickRetireBossBtn,
        MenuUiClickSkillBtn,
        MenuUiCloseAllSub,
        MenuUiCriCooldownSkilll4Time,
        MenuUiCriSubCooldownTime,
        MenuUiEnableAdsBtn,
        MenuUiEnableEventTouchUI,
        MenuUiEnableGroupSkillButton,
        MenuUiEnableJumpToBossBtn,
        MenuUiEnableOfflineRewardBtn,
        MenuUiEnableRetireBossBtn,
        MenuUiFadeinoutBlack,
        MenuUiHomeTopOfflineRewardUpdateSp,
        MenuUiLockCloseState,
        MenuUiOpenShop,
        MenuUiSetDropedWarpSkill,
        MenuUiUpdateMap,
        MenuUiUpdateMapBtn,
        MenuUiUpdateSkillCooldown,
        MenuUiUpdateSp,
        MenuUiUpdateTp,
        OnEnableRealmBtn,
        PartnerRankup,
        PlayParticle,
        RankingUpdateClockTime,
        RealmClearTimeOver,
        RealmCounter,
        RealmUIClose,
        RealmUIOpen,
        RetireUiBossBtn,
        SetCurrentPartner,
        SetSkillRuneLock,
        SettingsEnableMoonMoon,
        ShopUiPurchasing,
        StartCountdownAdsChest,
        StopParticle,
        TipAds,
        TipCharacter,
        TipHomeSetting,
        TipPartner,
        TipWeapon,
        TutorialEvent,
        UIManagerEnableBlocker,
        UI_OpenMissionUI,
        UpdateBag,
        UpdateCharacterData,
        UpdateHpSlider,
        UpdateLocalizationText,
        UpdateMaxTp,
        UpdateMobHpSlider,
        UpdatePartnerSkillBuff,
        UpdateSkillRune,
        UpdateVioletAmount,
        UpdateVioletAmountWindow,
        WeaponLvUpUiLock,
        WeaponLvUpUiUnLock,
    }

    /// <summary>
    /// Receivers cast arguments by position, so sender and receiver must agree on types;
    /// BattleBossAtk, for instance, is read as a float.
    /// </summary>
    public delegate void EventCallBack(params object[] args);

    private static EventManager m_instance;

    public static EventManager instance
    {
        get
        {
            // Unity's == also treats a destroyed instance as null, so a new one is made then.
            // AddComponent runs Awake at once, which already sets m_instance.
            if (m_instance == null)
            {
                m_instance = new GameObject("EventManager").AddComponent<EventManager>();
            }
            return m_instance;
        }
    }

    private Dictionary<EventID, List<EventCallBack>> dicEventCallBack = new Dictionary<EventID, List<EventCallBack>>();

    void Awake()
    {
        // A second copy destroys its own GameObject and leaves the first in place.
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("EventManager has been instantiated.");
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "EventManager";
    }

    /// <summary>
    /// A callback already registered for the id is not added again, so it runs once per event.
    /// </summary>
    public void RegisterEvent(EventID id, EventCallBack callback)
    {
        List<EventCallBack> list;
        if (!dicEventCallBack.TryGetValue(id, out list))
        {
            list = new List<EventCallBack>();
            dicEventCallBack.Add(id, list);
        }
        // Delegate equality counts the same method on the same target as a duplicate.
        if (!list.Contains(callback))
            list.Add(callback);
    }

    public void UnRegisterEvent(EventID id, EventCallBack callback)
    {
        List<EventCallBack> list;
        // An unknown id or callback is ignored.
        if (dicEventCallBack.TryGetValue(id, out list))
            list.Remove(callback);
    }

    /// <summary>
    /// Runs over a copy of the listeners, so a callback may register or unregister while it runs.
    /// </summary>
    public void SendEvent(EventID id, params object[] args)
    {
        List<EventCallBack> list;
        if (!dicEventCallBack.TryGetValue(id, out list))
            return;
        // Callbacks added during the send wait for the next send, and removed ones still run this
        // time. An exception in one callback stops the callbacks after it.
        foreach (EventCallBack callback in list.ToArray())
        {
            callback(args);
        }
    }
}
