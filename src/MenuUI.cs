/*
 * Drives the battle menu bar. Its buttons open one sub-screen at a time through UIManager with a
 * fade, and a second tap on the same button closes it. Each open sub-screen's root is held in a
 * field that is null while closed, and CloseAllSubMenuUI runs before every open and resets all of
 * them. Start subscribes handlers to EventManager and OnDestroy removes the same set. Those
 * handlers show or hide the boss, realm and offline-reward buttons and push TP, cooldown, SP, map
 * and ranking-clock values into the widgets, reading their input from the untyped args array.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuUI : MonoBehaviour
{
    /// <summary>
    /// Roots of the open sub-screens, each set in its OpenUI callback; null means that screen is
    /// not open and the next tap on its button opens it.
    /// </summary>
    private GameObject uiCharacter;
    private GameObject uiSkillEnhance;
    private GameObject uiEquip;
    private GameObject uiStory;
    private GameObject uiShop;
    private GameObject uiSetting;
    private GameObject uiPartner;
    private GameObject uiBag;
    private GameObject uiOfflineReward;
    /// <summary>
    /// Last value received from MenuUiEnableRetireBossBtn. It is passed to the shop when the shop
    /// opens and pushed into a shop that is already open.
    /// </summary>
    private bool isBattleBoss;

    public GameObject btn_menu_offline_reward;
    public GameObject btn_menu_retire_boss;
    public GameObject btn_menu_jump_boss;
    /// <summary>
    /// A Button rather than a GameObject because only its interactable flag is toggled.
    /// </summary>
    public Button btn_menu_realm;
    public CanvasGroup groupSkillButton;
    /// <summary>
    /// Indexed by skill id and by fixed positions 0, 1 and 3 in the handlers below, so it needs at
    /// least four entries.
    /// </summary>
    public BattleSkillButton[] listSkillButton;
    public BattleTpSlider battleTpSlider;
    public Text textSp;
    public Text textMapName;
    public Slider sliderMapProgress;
    public Text textRankingClock;

    // Use this for initialization
    void Start()
    {
        Debug.Log("!$! MenuUI Start ================================================================\t\t\t");
        // Each registration here has a matching UnRegisterEvent in OnDestroy, so add or remove a
        // handler in both places.
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiCloseAllSub, OnMenuUiCloseAllSub);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiOpenShop, OnMenuUiOpenShop);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiEnableOfflineRewardBtn, OnMenuUiEnableOfflineRewardBtn);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleDropOutAdsSp, OnBattleDropOutAdsSp);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, OnMenuUiEnableRetireBossBtn);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiEnableJumpToBossBtn, OnMenuUiEnableJumpToBossBtn);
        EventManager.instance.RegisterEvent(EventManager.EventID.OnEnableRealmBtn, OnEnableRealmBtn);
        EventManager.instance.RegisterEvent(EventManager.EventID.SetSkillRuneLock, OnSetSkillRuneLock);
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateSkillRune, OnUpdateSkillRune);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiUpdateTp, OnMenuUiUpdateTp);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiUpdateSkillCooldown, OnMenuUiUpdateSkillCooldown);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiCriSubCooldownTime, OnMenuUiCriSubCooldownTime);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiCriCooldownSkilll4Time, OnMenuUiCriCooldownSkilll4Time);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, OnMenuUiEnableGroupSkillButton);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiUpdateSp, OnMenuUiUpdateSp);
        // Two events share OnMenuUiUpdateSp, which ignores its arguments and reads SP straight
        // from the player data.
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiHomeTopOfflineRewardUpdateSp, OnMenuUiUpdateSp);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiUpdateMap, OnMenuUiUpdateMap);
        EventManager.instance.RegisterEvent(EventManager.EventID.RankingUpdateClockTime, OnRankingUpdateClockTime);
        // Called once directly so the SP text is current before any SP event arrives.
        OnMenuUiUpdateSp();
    }

    /// <summary>
    /// Removes exactly the handlers Start registered, including both events bound to
    /// OnMenuUiUpdateSp.
    /// </summary>
    void OnDestroy()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiCloseAllSub, OnMenuUiCloseAllSub);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiOpenShop, OnMenuUiOpenShop);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiEnableOfflineRewardBtn, OnMenuUiEnableOfflineRewardBtn);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleDropOutAdsSp, OnBattleDropOutAdsSp);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, OnMenuUiEnableRetireBossBtn);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiEnableJumpToBossBtn, OnMenuUiEnableJumpToBossBtn);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.OnEnableRealmBtn, OnEnableRealmBtn);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.SetSkillRuneLock, OnSetSkillRuneLock);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateSkillRune, OnUpdateSkillRune);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiUpdateTp, OnMenuUiUpdateTp);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiUpdateSkillCooldown, OnMenuUiUpdateSkillCooldown);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiCriSubCooldownTime, OnMenuUiCriSubCooldownTime);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiCriCooldownSkilll4Time, OnMenuUiCriCooldownSkilll4Time);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, OnMenuUiEnableGroupSkillButton);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiUpdateSp, OnMenuUiUpdateSp);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiHomeTopOfflineRewardUpdateSp, OnMenuUiUpdateSp);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiUpdateMap, OnMenuUiUpdateMap);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.RankingUpdateClockTime, OnRankingUpdateClockTime);
    }

    /// <summary>
    /// Closes every tracked sub-screen with a fade and forgets it, so the next tap opens it again.
    /// </summary>
    void CloseAllSubMenuUI()
    {
        Debug.Log("!$! MenuUI CloseAllSubMenuUI =======================");
        UIManager.instance.CloseUI(uiCharacter, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiSkillEnhance, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiEquip, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiStory, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiShop, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiSetting, null, UIManager.TransferEffect.FADE);
        // The partner screen gets its own Close before the shared fade close, and only when it is
        // open.
        if (uiPartner != null) uiPartner.GetComponent<PartnerUI>().Close();
        UIManager.instance.CloseUI(uiPartner, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiBag, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiOfflineReward, null, UIManager.TransferEffect.FADE);
        uiCharacter = uiSkillEnhance = uiEquip = uiStory = uiShop = uiSetting = uiPartner = uiBag = uiOfflineReward = null;
    }

    /// <summary>
    /// The character button opens ui_skill_enhance and tracks it in uiSkillEnhance, the same field
    /// OnClickSkill checks, so either button closes the screen the other opened.
    /// </summary>
    public void OnClickCharacter()
    {
        Debug.Log("!$! MenuUI OnClickCharacter =====================");
        // 先關再開
        if (uiSkillEnhance == null)
        {
            CloseAllSubMenuUI();
            // 開啟UI
            UIManager.instance.OpenUI<Transform>("UI/ui_skill_enhance", ui =>
            {
                uiSkillEnhance = ui.gameObject;
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            // A second tap closes through CloseCurrentUI instead of the stored object, then drops
            // the reference.
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiSkillEnhance = null;
        }
    }

    /// <summary>
    /// Opens nothing. With no skill-enhance screen open it only closes all sub-screens; otherwise
    /// it closes the current screen.
    /// </summary>
    public void OnClickSkill()
    {
        if (uiSkillEnhance == null)
        {
            CloseAllSubMenuUI();
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiSkillEnhance = null;
        }
    }

    public void OnClickEquip()
    {
        // 先關再開
        if (uiEquip == null)
        {
            CloseAllSubMenuUI();
            // The equip screen also needs its Open call once loaded, which is made inside the
            // callback.
            UIManager.instance.OpenUI<EquipUI>("UI/ui_equip", ui =>
            {
                uiEquip = ui.gameObject;
                ui.Open();
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiEquip = null;
        }
    }

    public void OnClickStory()
    {
        // 先關再開
        if (uiStory == null)
        {
            CloseAllSubMenuUI();
            UIManager.instance.OpenUI<SelectStoryMenuUI>("UI/ui_menu_select_story", comp =>
            {
                uiStory = comp.gameObject;
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiStory = null;
        }
    }

    public void OnClickShop()
    {
        Debug.Log("!$! MenuUI OnClickShop =========================");
        // 先關再開
        if (uiShop == null)
        {
            CloseAllSubMenuUI();
            // The shop learns whether a boss fight is on when it opens; later changes reach it
            // through OnMenuUiEnableRetireBossBtn.
            UIManager.instance.OpenUI<ShopUI>("UI/ui_shop", ui =>
            {
                uiShop = ui.gameObject;
                ui.IsBattleBoss = isBattleBoss;
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiShop = null;
        }
    }

    public void OnClickSetting()
    {
        // 先關再開
        if (uiSetting == null)
        {
            CloseAllSubMenuUI();
            UIManager.instance.OpenUI<Transform>("UI/ui_settings", ui =>
            {
                uiSetting = ui.gameObject;
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiSetting = null;
        }
    }

    public void OnClickPartner()
    {
        // 先關再開
        if (uiPartner == null)
        {
            CloseAllSubMenuUI();
            UIManager.instance.OpenUI<PartnerUI>("UI/ui_partner", ui =>
            {
                uiPartner = ui.gameObject;
                ui.Open();
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            // Closing goes through CloseAllSubMenuUI rather than CloseCurrentUI so PartnerUI.Close
            // also runs; uiPartner is already null after that call.
            CloseAllSubMenuUI();
            uiPartner = null;
        }
    }

    public void OnClickBag()
    {
        // 先關再開
        if (uiBag == null)
        {
            CloseAllSubMenuUI();
            UIManager.instance.OpenUI<BagUI>("UI/ui_bag", ui =>
            {
                uiBag = ui.gameObject;
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiBag = null;
        }
    }

    /// <summary>
    /// Same toggle as the other buttons. The button itself is shown by MenuUiEnableOfflineRewardBtn
    /// and hidden by OnBattleDropOutAdsSp.
    /// </summary>
    public void OnClickOfflineReward()
    {
        // 先關再開
        if (uiOfflineReward == null)
        {
            CloseAllSubMenuUI();
            UIManager.instance.OpenUI<OfflineRewardUI>("UI/ui_offline_reward", ui =>
            {
                uiOfflineReward = ui.gameObject;
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiOfflineReward = null;
        }
    }

    /// <summary>
    /// Both boss buttons only send an event; no state in this class changes.
    /// </summary>
    public void OnClickRetireBoss()
    {
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiClickRetireBossBtn);
    }

    public void OnClickJumpToBoss()
    {
        EventManager.instance.SendEvent(EventManager.EventID.BattleJumpToBossArea);
    }

    /// <summary>
    /// Reopens the list of found realms; with none found there is nothing to show.
    /// </summary>
    public void OnClickRealm()
    {
        if (SeniaPlayerData.instance.ListRealmRemainTime.Count == 0)
            return;
        CloseAllSubMenuUI();
        // The realm screen is opened by event, with its animator state passed as an int.
        EventManager.instance.SendEvent(EventManager.EventID.RealmUIOpen, (int)RealmUI.AnimatorState.DEFAULT);
    }

    void OnMenuUiCloseAllSub(params object[] args)
    {
        CloseAllSubMenuUI();
    }

    /// <summary>
    /// Routed through OnClickShop, so this event closes the shop if it is already open.
    /// </summary>
    void OnMenuUiOpenShop(params object[] args)
    {
        OnClickShop();
    }

    /// <summary>
    /// Only shows the button; OnBattleDropOutAdsSp hides it again.
    /// </summary>
    void OnMenuUiEnableOfflineRewardBtn(params object[] args)
    {
        btn_menu_offline_reward.SetActive(true);
    }

    /// <summary>
    /// The offline reward is paid out through BattleDropOutAdsSp; once none is left to claim the
    /// button hides.
    /// </summary>
    void OnBattleDropOutAdsSp(params object[] args)
    {
        if (SeniaPlayerData.instance.TotalOfflineRewardSP == 0)
            btn_menu_offline_reward.SetActive(false);
    }

    void OnMenuUiEnableRetireBossBtn(params object[] args)
    {
        // args[0] must be a boxed bool; unboxing any other type throws.
        isBattleBoss = (bool)args[0];
        btn_menu_retire_boss.SetActive(isBattleBoss);
        if (uiShop != null)
            uiShop.GetComponent<ShopUI>().IsBattleBoss = isBattleBoss;
    }

    void OnMenuUiEnableJumpToBossBtn(params object[] args)
    {
        btn_menu_jump_boss.SetActive((bool)args[0]);
    }

    /// <summary>
    /// The realm button stays visible and only its interactable flag changes.
    /// </summary>
    void OnEnableRealmBtn(params object[] args)
    {
        btn_menu_realm.interactable = (bool)args[0];
    }

    void OnSetSkillRuneLock(params object[] args)
    {
        // The same index picks the button and is passed on to SetFirstSkillData.
        int index = (int)args[0];
        listSkillButton[index].SetFirstSkillData(index);
    }

    void OnUpdateSkillRune(params object[] args)
    {
        // The as cast yields null for an argument that is not a SkillData, which then throws on
        // skillid. skillid also serves as the button index.
        SkillData skillData = args[0] as SkillData;
        listSkillButton[skillData.skillid].SetSkillData(skillData);
    }

    void OnMenuUiUpdateTp(params object[] args)
    {
        // Every skill button and the TP slider get the same TP count.
        int tp = (int)args[0];
        foreach (BattleSkillButton skillButton in listSkillButton)
        {
            skillButton.SetTpCount(tp);
        }
        battleTpSlider.SetTpCount(tp);
    }

    void OnMenuUiUpdateSkillCooldown(params object[] args)
    {
        // args[0] is the index of the button whose cooldown starts.
        listSkillButton[(int)args[0]].EnableCooldown();
    }

    /// <summary>
    /// A critical hit shortens the cooldowns of the first two skills.
    /// </summary>
    void OnMenuUiCriSubCooldownTime(params object[] args)
    {
        // Both get the same amount from args[0], which must be a boxed float; buttons 2 and 3 are
        // untouched.
        listSkillButton[0].SubCooldownTime((float)args[0]);
        listSkillButton[1].SubCooldownTime((float)args[0]);
    }

    void OnMenuUiCriCooldownSkilll4Time(params object[] args)
    {
        // Only the fourth button, index 3, is shortened here.
        listSkillButton[3].SubCooldownTime((float)args[0]);
    }

    /// <summary>
    /// The skill group fades out but stays in place, so a tutorial can still find its buttons.
    /// </summary>
    void OnMenuUiEnableGroupSkillButton(params object[] args)
    {
        bool enable = (bool)args[0];
        groupSkillButton.alpha = enable ? 1f : 0f;
        // Turning interactable off also stops the invisible buttons from taking taps.
        groupSkillButton.interactable = enable;
    }

    void OnMenuUiUpdateSp(params object[] args)
    {
        textSp.text = SeniaPlayerData.instance.SP.ToString();
    }

    void OnMenuUiUpdateMap(params object[] args)
    {
        // args[0] is a localization key and args[1] a boxed float for the slider; a boxed int or
        // double there fails the cast.
        textMapName.text = LocalizationManager.instance.GetString((string)args[0]);
        sliderMapProgress.value = (float)args[1];
    }

    void OnRankingUpdateClockTime(params object[] args)
    {
        // The clock text changes only when a second argument is sent, so hiding with one argument
        // keeps the last text for the next show.
        textRankingClock.gameObject.SetActive((bool)args[0]);
        if (args.Length > 1)
            textRankingClock.text = (string)args[1];
    }
}
