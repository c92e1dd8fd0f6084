/*
 * Declares each scene's objects as text lines and hands them to Host.DefineScene, once per scene
 * name. HomeTop and Battle both start from the shared Menu lines and append their own. In these
 * lines, @ values name other objects by their full path in the same scene. Dotted keys reach a
 * field inside a component field, and m_OnClick values name a handler as Class.Method, with an
 * argument in parentheses on the skill buttons. Some lines carry only settings such as
 * active=false, with no component names.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The root objects each scene holds, with their components, as the scene files would place
/// them (one line a root: name, components, field=value; "root/child" lines for what lies below a
/// root). The scene files themselves are not written; see DESIGN.md.
/// </summary>
public static class Scenes
{
    /// <summary>The in-game menu canvas, the same in HomeTop and Battle.</summary>
    static readonly string[] Menu =
    {
        "ui_menu_v3  MenuUI MenuUIPurchase  listSkillButton=@ui_menu_v3/groupSkillButton/BattleSkillButton0,@ui_menu_v3/groupSkillButton/BattleSkillButton1,@ui_menu_v3/groupSkillButton/BattleSkillButton2,@ui_menu_v3/groupSkillButton/BattleSkillButton3  battleTpSlider=@ui_menu_v3/groupSkillButton/BattleTpSlider",
        "ui_menu_v3/btn_menu_character  Button MenuUITip  EventID=TipCharacter tipLocation=BTN_CHARACTER tip_red=+Image tip_green=+Image  m_OnClick=MenuUI.OnClickCharacter",
        "ui_menu_v3/btn_menu_equip  Button MenuUITip  EventID=TipWeapon tipLocation=BTN_WEAPON tip_red=+Image tip_green=+Image  m_OnClick=MenuUI.OnClickEquip",
        "ui_menu_v3/btn_menu_partner  Button MenuUITip  EventID=TipPartner tipLocation=BTN_PARTNER tip_red=+Image tip_green=+Image  m_OnClick=MenuUI.OnClickPartner",
        "ui_menu_v3/btn_menu_shop  Button  m_OnClick=MenuUI.OnClickShop",
        "ui_menu_v3/btn_menu_story  Button  m_OnClick=MenuUI.OnClickStory",
        "ui_menu_v3/btn_menu_setting  Button MenuUITip  EventID=TipAds tipLocation=BTN_SETTING tip_red=+Image tip_green=+Image  m_OnClick=MenuUI.OnClickSetting",
        "ui_menu_v3/btn_menu_bag  Button  m_OnClick=MenuUI.OnClickBag",
        "ui_menu_v3/btn_menu_offline_reward  Button  m_OnClick=MenuUI.OnClickOfflineReward  active=false",
        "ui_menu_v3/btn_menu_retire_boss  Button  m_OnClick=MenuUI.OnClickRetireBoss  active=false",
        "ui_menu_v3/btn_menu_jump_boss  Button  m_OnClick=MenuUI.OnClickJumpToBoss  active=false",
        "ui_menu_v3/groupSkillButton/BattleSkillButton0  BattleSkillButton  button.m_Interactable=false  button.m_OnClick=BattleSkillButton.OnClickSkillBtn(0)  textUnlockLv=@ui_menu_v3/groupSkillButton/BattleSkillButton0/goLock/textUnlockLv",
        "ui_menu_v3/groupSkillButton/BattleSkillButton0/goLock/textUnlockLv  Text",
        "ui_menu_v3/groupSkillButton/BattleSkillButton1  BattleSkillButton  button.m_Interactable=false  button.m_OnClick=BattleSkillButton.OnClickSkillBtn(1)  textUnlockLv=@ui_menu_v3/groupSkillButton/BattleSkillButton1/goLock/textUnlockLv",
        "ui_menu_v3/groupSkillButton/BattleSkillButton1/goLock/textUnlockLv  Text",
        "ui_menu_v3/groupSkillButton/BattleSkillButton2  BattleSkillButton  button.m_Interactable=false  button.m_OnClick=BattleSkillButton.OnClickSkillBtn(2)  textUnlockLv=@ui_menu_v3/groupSkillButton/BattleSkillButton2/goLock/textUnlockLv",
        "ui_menu_v3/groupSkillButton/BattleSkillButton2/goLock/textUnlockLv  Text",
        "ui_menu_v3/groupSkillButton/BattleSkillButton3  BattleSkillButton  button.m_Interactable=false  button.m_OnClick=BattleSkillButton.OnClickSkillBtn(3)  textUnlockLv=@ui_menu_v3/groupSkillButton/BattleSkillButton3/goLock/textUnlockLv",
        "ui_menu_v3/groupSkillButton/BattleSkillButton3/goLock/textUnlockLv  Text",
        "ui_menu_v3/groupSkillButton/BattleTpSlider  BattleTpSlider",
    };

    /// <summary>
    /// Registers four scenes: Bootup, HomeTop, Battle and Switch. DefineScene takes the lines as a
    /// string array, so the two menu scenes build theirs with Concat and ToArray.
    /// </summary>
    public static void Define()
    {
        // Bootup has no menu. It lists the manager objects and a BootupScene whose
        // listPreloadBattlePrefab value is a comma-separated list of five resource paths.
        // PermanentUI lists DontDestroyOnLoad among its components and sets textViolet's text to
        // 0.
        Host.DefineScene("Bootup",
            "UIManager  UIManager",
            "BootupScene  BootupScene  listPreloadBattlePrefab=Battle/mob_slime,Battle/mob_bat,Battle/BattleBoss_02,BattleEffect/CFXM3_ResurrectionLight_Circle,BattleBG/bg_prologue",
            "ZalvanoACTkManager  ZalvanoACTkManager",
            "IAPManager  IAPManager",
            "PermanentUI  PermanentUI DontDestroyOnLoad  textViolet.m_Text=0");
        // The Menu lines come first and this scene's lines follow. groupSkillButton is the parent
        // path of the four skill buttons and the TP slider in Menu. Setting it inactive here hides
        // all five in HomeTop. The realm button is declared with no component, only as inactive.
        Host.DefineScene("HomeTop", Menu.Concat(new[] {
            "ui_menu_v3/btn_menu_realm  active=false",
            "ui_menu_v3/groupSkillButton  active=false",
            "HomeTopController  HomeTopController  homeTopUI.objBP=5 homeTopUI.textCharaDialog=+SeniaTypewriterEffect",
            "HomeTopController/homeTopUI/btn_main_quest  Button  m_OnClick=HomeTopUI.OnClickMainQuestBtn",
            "HomeTopController/homeTopUI/btn_field_of_god  Button  m_OnClick=HomeTopUI.OnClickTheFieldOfGodBtn",
            "HomeTopController/homeTopUI/ReturnBtn  Button  m_OnClick=HomeTopUI.OnClickReturnBattleBtn",
            "HomeTopController/homeTopUI/btn_home_setting  Button MenuUITip  EventID=TipHomeSetting tipLocation=BTN_INDEX tip_red=+Image tip_green=+Image  m_OnClick=HomeTopUI.OnClickcChangeSettingBtn",
            "HomeTopController/homeTopUI/btn_eternal_realm  Button  m_OnClick=HomeTopUI.OnClickEternalRealmBtn",
            "HomeTopController/homeTopUI/btn_review_story  Button  m_OnClick=HomeTopUI.OnClickcReviewStoryBtn",
            "HomeTopController/homeTopUI/btn_trade  Button  m_OnClick=HomeTopUI.OnClickTradeBtn",
            "HomeTopController/homeTopUI/btn_tachie  Button  m_OnClick=HomeTopUI.OnClickTachieBtn" }).ToArray());
        // Battle's BattleScene line refers to Senia, SpCoin, DamageEffect and
        // ElementInhabitEffect, which are roots listed after it. spOffset is bound to SpCoin.
        // DropOutSp hands that object to the pool and expects CoinDropout and Animator on each
        // coin it gets back, and SpCoin carries both. Unlike HomeTop, the realm button here gets a
        // Button wired to MenuUI.OnClickRealm. The fairy's goButton starts inactive.
        Host.DefineScene("Battle", Menu.Concat(new[] {
            "ui_menu_v3/btn_menu_realm  Button  m_OnClick=MenuUI.OnClickRealm",
            "BattleScene  BattleScene  characterControllerBase=@Senia spOffset=@SpCoin battleDamageEffect=@DamageEffect battleElementInhabitEffect=@ElementInhabitEffect  fairyAnimController.goButton=+Button  fairyAnimController.goButton.Button.m_OnClick=BattleScene.OnClickFairy  fairyAnimController.goButton.active=false",
            "BattleScene/btn_menu_home  Button  m_OnClick=BattleScene.ChangeToHomeTopScene",
            "Senia  SeniaController SeniaAnimEventReceiver",
            "SpCoin  CoinDropout Animator active=false",
            "DamageEffect  BattleDamageEffect Animator listNumberFont=6 active=false",
            "ElementInhabitEffect  BattleElementInhabitEffect Animator listSpriteWeak=5 listSpriteReduce=5 active=false",
            "BattleEffect  BattleEffect",
            "BattleCamera  Camera ShakeCameraEventReceiver CameraBlurEventReceiver CameraFocusEventReceiver tag=BattleCamera",
            "BattleHpSlider  BattleHpSlider textHpSub=@HpSubText animatorTextHpSub=@HpSubText",
            "HpSubText  Text Animator",
            "BattleMobHpSlider  BattleMobHpSlider spriteElement=6",
            "BattleBossHpSlider  BattleBossHpSlider mobHpBarType=boss spriteElement=6 fillImgs=3 TweenfillImgs=3",
            "QuestClearUI  QuestClearUI CanvasGroup",
            "BtnPartnerSkill  BtnPartnerSkill Button Image  button=@BtnPartnerSkill runeSprites=5  Button.m_OnClick=BtnPartnerSkill.OnClickSkillBtn",
            "EventTouchUI  EventTouchUI  btn.m_OnClick=EventTouchUI.OnClickEventTouch" }).ToArray());
        // Switch holds a single root with its component.
        Host.DefineScene("Switch",
            "SwitchScene  SwitchScene");
    }
}
