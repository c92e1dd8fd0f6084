/*
 * Runs the home screen's startup sequence and app lifecycle handling. A coroutine started in Start
 * waits for scene loading and sets up homeTopUI. It then computes the partners' total attack,
 * checks the offline reward and closes the loading screen. Finally it chains into the tutorials
 * and the ranking screen. The total attack in currentParnerTotalAtk is shared by the startup
 * offline reward check and the pause/resume handling. Three events are registered in Start and
 * removed in OnDestroy, and quitting or pausing records the leave time and saves player data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MovementEffects;
using DG.Tweening;

public class HomeTopController : MonoBehaviour
{
    public HomeTopUI homeTopUI;

    /// <summary>
    /// Because the field is public, Unity serializes it, so a value set in the inspector overrides
    /// this initializer.
    /// </summary>
    public string KEY_END_POP_NEW = "senia_end_pop_new";

    /// <summary>
    /// Integer sum of every owned partner's attack, rebuilt by OnStartUpdatePartnerTotalAtk and
    /// passed to the offline reward calculations.
    /// </summary>
    int currentParnerTotalAtk;

    /// <summary>
    /// Handle kept so a new recalculation can kill one still in progress before starting another.
    /// </summary>
    CoroutineHandle CoroutineUpdatePartnerTotalAtk;

    void Start()
    {
        Timing.RunCoroutine(StartCheckPlayerProgress());

        // Each registration here has a matching UnRegisterEvent in OnDestroy, so events stop
        // reaching a destroyed controller.
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdatePartnerSkillBuff, OnUpdatePartnerTotalAtk);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiClickEscape, OnClickEscape);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleDropOutAdsSp, OnBattleDropOutAdsSp);
    }

    private void OnDestroy()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdatePartnerSkillBuff, OnUpdatePartnerTotalAtk);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiClickEscape, OnClickEscape);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleDropOutAdsSp, OnBattleDropOutAdsSp);
    }

    IEnumerator<float> StartCheckPlayerProgress()
    {
        if (SceneManager.instance.CurrentLoadingScene != null)
            yield return Timing.WaitForOneFrame;

        EventManager.instance.SendEvent(EventManager.EventID.CanvasMenuHomeTopVer);

        yield return Timing.WaitForOneFrame;

        homeTopUI.Setup();

        // This is an if, so it waits at most one frame before continuing, whether or not loading
        // has finished.
        if (!homeTopUI.isLoadingComplete)
            yield return Timing.WaitForOneFrame;

        OnUpdatePartnerTotalAtk();

        // The reward button is enabled if either call returns true; when CalculateOfflineReward
        // returns true, CheckOfflineReward is not called.
        if (SeniaPlayerData.instance.CalculateOfflineReward(currentParnerTotalAtk) || SeniaPlayerData.instance.CheckOfflineReward(currentParnerTotalAtk))
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableOfflineRewardBtn);

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TipManager.instance.Init()));

        if (SceneManager.instance.IsEdLoading)
        {           
            SceneManager.instance.CloseEdLoadingUI();

            yield return Timing.WaitForSeconds(5.5f);
            // The key is written inside the open callback, so the end popup appears only once
            // while the key stays in PlayerPrefs.
            if (!PlayerPrefs.HasKey(KEY_END_POP_NEW))
            {
                UIManager.instance.OpenUI<EndPopupUI>("UI/ui_EndPopup", (ui) =>
                {
                    PlayerPrefs.SetInt(KEY_END_POP_NEW, 1);
                    ui.Setup(EndPopupUI.Type.CLEAR_STAGE);
                }, UIManager.TransferEffect.NONE);
            }
        }
        else
        {
            SceneManager.instance.CloseLoadingUI();
        }

        homeTopUI.isClick = false;

        yield return Timing.WaitForOneFrame;

        // At most one of these first three branches runs, and area 11 after the prologue takes
        // precedence. For example, a player in area 11 who has finished the prologue gets
        // HOME_TOP_QUEST, even if the free chest area ID is also 11.
        if (SeniaPlayerData.instance.isClearPrologue && SeniaPlayerData.instance.CurrentAreaID == 11)
        {
            Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.HOME_TOP_QUEST));
        }
        else if (SeniaPlayerData.instance.CurrentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeGhara_AreaID)
        {
            Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_CHEST));
        }
        else if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP))
        {
            if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.RETURN_BATTLE))
            {
                Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.RETURN_BATTLE));
            }
            else if(TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON))
            {
                var currentUnixTime = SeniaPlayerData.ToUnixTime(DateTime.UtcNow);

                // The second free moon tutorial starts only once the stored ending time has
                // passed. For example, with an ending time of 1000 and a current time of 999, it
                // is skipped until a later visit.
                if (currentUnixTime >= SeniaPlayerData.instance.tutorialMoonMoonEndingTime && !TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON2))
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON2)));
            }
        }

        if (SeniaPlayerData.instance.GetCurrentCharacterData().Level >= 40 && !TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PLATINUM_TRIAL))            
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PLATINUM_TRIAL)));

        // isClick was cleared above, so this loop only waits if something sets it back to true,
        // holding until that interaction ends.
        while (homeTopUI.isClick)
        {
            yield return Timing.WaitForOneFrame;
        }

        if(RankingManager.instance.isActive)
            homeTopUI.OnClickEternalRealmBtn();
    }

    void OnUpdatePartnerTotalAtk(params object[] args)
    {
        // Killing the previous handle first means only the latest recalculation writes
        // currentParnerTotalAtk.
        Timing.KillCoroutines(CoroutineUpdatePartnerTotalAtk);
        CoroutineUpdatePartnerTotalAtk = Timing.RunCoroutine(OnStartUpdatePartnerTotalAtk());
    }

    IEnumerator<float> OnStartUpdatePartnerTotalAtk()
    {
        Dictionary<int, PartnerData> _dicPartnerData = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData;
        PartnerRankupTable partner_rankup_table = TableManager.instance.GetLoadedTable<PartnerRankupTable>("partner_rankup");

        currentParnerTotalAtk = 0;
        float totalParnerAtk = 0f;
        for (var i = 0; i < SeniaPlayerData.instance.ListPartnerData.Count; i++)
        {
            var partner = SeniaPlayerData.instance.ListPartnerData[i];
            // The dictionary indexer throws if a partner id has no table row.
            var _pdata = _dicPartnerData[partner.id];
            totalParnerAtk += partner_rankup_table.GetPartnerAtk(partner.rank, _pdata.star) * _pdata.atkmod;
        }
        // The float sum is truncated, not rounded. For example, 150 + 40.7 = 190.7 stores 190.
        currentParnerTotalAtk = (int)totalParnerAtk;

        yield return Timing.WaitForOneFrame;
    }

    void OnClickEscape(params object[] args)
    {
        AndroidJavaClass javaClass = new AndroidJavaClass("org.roid.sharp.ILBridge");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

        javaClass.CallStatic("exit", activity);
    }

    void OnBattleDropOutAdsSp(params object[] args)
    {
        // args[0] must be a boxed int, or the cast throws before any SP is added.
        var sp = (int)args[0];
        SeniaPlayerData.instance.SP += sp;

        TipManager.instance.CheckCharacterLvTip();

        EventManager.instance.SendEvent(EventManager.EventID.MenuUiHomeTopOfflineRewardUpdateSp, sp);
    }

    void OnApplicationQuit()
    {
        SeniaPlayerData.instance.leaveUnixTime = SeniaPlayerData.GetUnixTimeNow;

        SeniaPlayerData.SaveToPlayerPrefs(false);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Pausing stores the offline reward start time and the leave time. Resuming pays out any
        // offline reward and compares the clock with the stored leave time.
        Debug.Log("!$! HomeTopController OnApplicationPause ===========" + pauseStatus);

        if(pauseStatus)
        {
            SeniaPlayerData.instance.SetLastOfflineRewardTime(currentParnerTotalAtk);
            SeniaPlayerData.instance.leaveUnixTime = SeniaPlayerData.GetUnixTimeNow;
        }
        else
        {
            if (SeniaPlayerData.instance.CalculateOfflineReward(currentParnerTotalAtk))
            {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableOfflineRewardBtn);
            }

            // A current time earlier than the saved leave time means the device clock went
            // backwards. For example, leaving at 1000 and resuming at 900 sets IsCheater.
            if (SeniaPlayerData.GetUnixTimeNow < SeniaPlayerData.instance.leaveUnixTime)
            {
                SeniaPlayerData.instance.IsCheater = true;
                EventManager.instance.SendEvent(EventManager.EventID.HomeTopUpdateBp);
            }

        }

        if (pauseStatus)
        {
            SeniaPlayerData.SaveToPlayerPrefs(false);
        }
    }

    static void OnClickQuit(CommonInfoUI ui)
    {
        // Builds a confirm dialog whose first action quits the application and whose second action
        // does nothing.
        ui.Setup(LocalizationManager.instance.GetString("COMMONUI_QUIT"), null,
             () => {
                 Application.Quit();
             },
             () => {
             });
    }
}
