using DG.Tweening;
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public partial class TutorialManager : MonoBehaviour
{
    #region Utility

    private IEnumerator<float> StartOpenTutorialUI(bool p_disableBtn = false, UnityEngine.Events.UnityAction p_cb = null)
    {
        UIManager.instance.OpenUI<TutorialUI>("UI/ui_tutorial", delegate (TutorialUI ui)
        {
            TutorialData data = tutorialTable.dicTableData[(int)tutorialStep];
            currentTutorialUI = ui;
            ui.Setup(data, p_disableBtn, p_cb);
        });

        while (currentTutorialUI == null)
        {
            yield return Timing.WaitForOneFrame;
        }
    }
    #endregion //Utility

#if REPEAT
    IEnumerator<float> IEnumeratorStart(TUTORIAL_STATE state)
    {
        Debug.Log("!! TutorialManager StartTutorial ==========="+ state.ToString());
        if (ZalvanoDefineScriptableObject.instance.IgnoreTutorial)
            yield break;


        if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
            yield break;

        if (isWaitingPlayerCloseUI || currentTutorialUI != null)
            yield break; // 이전의 튜토리얼이 완전히 끝날 때 까지 기다림

        if (tutorialTable == null)
            tutorialTable = TableManager.instance.GetLoadedTable<TutorialTable>("tutorial");

        tutorialStep = (TUTORIAL_STEP)state;

        switch (state)
        {
            default:
                break;
            case TUTORIAL_STATE.CHARACTER_LV_UP:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.HOME_TOP_QUEST:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.LV20_SHOP_BUNDLE:
                yield return Timing.WaitForSeconds(1f);
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.LV40_SHOP_BUNDLE:
                yield return Timing.WaitForSeconds(1f);
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.REALM:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.RATING:
                UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui)
                {
                    string message = LocalizationManager.instance.GetString(L10N_TUTO_END_RATING, true);
                    ui.Setup(message, null, delegate
                    {
                        string uri = string.Empty;
#if UNITY_ANDROID
                        uri = AndroidRatingURI.Replace("{0}", Application.identifier);
#elif UNITY_IPHONE
                        uri = IOSRatingURI.Replace("{0}", "YOUR_APP_STORE_ID");
#endif
                        if (!string.IsNullOrEmpty(uri))
                        {
                            Application.OpenURL(uri);
                        }
                        else
                        {
                            Debug.LogWarning("Unable to open URL, invalid OS");
                        }
                    }, delegate { Debug.Log("OnClickBtnCancel: cancel"); });
                });
                break;
            case TUTORIAL_STATE.FREE_CHEST:
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.FREE_MOON_MOON2:
                EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, false, true);
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.FREE_MOON_MOON:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI()));
                break;
            case TUTORIAL_STATE.SKILL_RUNE:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
                    yield break;

                EventManager.instance.SendEvent(EventManager.EventID.MenuUiLockCloseState, true);
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.SUMMON_PARTNER:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                if (ZalvanoPlayerData.instance.CurrentPartnerID != 0)
                {
                    SaveTutorial(state);
                    yield break;
                }
                else
                {
                    if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
                        yield break;

                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                }
                break;
            case TUTORIAL_STATE.RETURN_BATTLE:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.WEAPON_LV_UP:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
                    yield break;

                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.GOD_REALM:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.SKILL_BREAK:
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, new EventManager.EventCallBack(OnBattleMobAnimEvent));
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, new EventManager.EventCallBack(OnBattleSkillStart));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
                break;
            case TUTORIAL_STATE.BOSS_BATTLE:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
                break;
            case TUTORIAL_STATE.SKILL_BTN:
                autoClearTime = 10f;
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, new EventManager.EventCallBack(OnBattleSkillStart));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.PROGRESS:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false)));
                break;
            case TUTORIAL_STATE.PLATINUM_TRIAL:
                yield return Timing.WaitForSeconds(1f);
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.PLATINUM_TRIAL_RANK:
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                break;
            case TUTORIAL_STATE.ATTACK:
                EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, TUTORIAL_STATE.ATTACK, false);
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleTapAttack, new EventManager.EventCallBack(OnBattleTapAttack));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false)));

                EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, TUTORIAL_STATE.ATTACK, true);
                break;
        }

        count = 0;
        isClear = false;
        isTargetDead = false;


        TargetUIloadingComplete = false;

        ZalvanoAnalyticsManager.LogTutorial("begin", ((int)tutorialStep).ToString());
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(UpdateStep()));
        SaveTutorial(state);
        ZalvanoAnalyticsManager.LogTutorial("complete", ((int)tutorialStep).ToString());

        tutorialStep = TUTORIAL_STEP.NONE;
    }
#endif
}
