/*
 * Runs one tutorial for the given state as a coroutine. It drops the request if tutorials are
 * globally disabled, the state is already recorded as done, or another tutorial is waiting or
 * showing. Otherwise it does state-specific preparation: waiting for the player to close open UI,
 * registering battle event handlers, sending menu or settings events, and then opening the
 * tutorial UI. Every branch except SKILL_BREAK's siblings with early exits then reaches a common
 * tail that resets the shared progress fields, runs UpdateStep to completion, saves the state, and
 * logs analytics. Child coroutines are started with Timing.RunCoroutine and each is awaited before
 * the next one starts.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine.Events;

public partial class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Returns IEnumerator&lt;float&gt; so it can run under Timing.RunCoroutine. Every early yield
    /// break ends the tutorial without running UpdateStep, saving, or logging analytics.
    /// </summary>
    public IEnumerator<float> StartTutorial(TUTORIAL_STATE state)
    {
        // Reused for each child coroutine. Because each child is awaited with WaitUntilDone before
        // the next is started, at most one child runs at a time.
        CoroutineHandle currentHandle;

        Debug.Log("!! TutorialManager StartTutorial ===========" + state.ToString());

        // The global ignore switch is checked before anything else, so no per-state work or event
        // registration happens while it is set.
        if (ZalvanoDefineScriptableObject.instance.IgnoreTutorial)
        {
            yield break;
        }

        // Completed states are kept in ListTutorialFlag as the enum's int value, so a state found
        // here is never replayed.
        if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
        {
            yield break;
        }

        // Only one tutorial runs at a time. A request arriving while another is waiting on the
        // player or has its UI open is dropped rather than queued.
        if (isWaitingPlayerCloseUI || currentTutorialUI != null)
        {
            yield break;
        }

        // The table is loaded on the first tutorial and cached in the field for later calls.
        if (tutorialTable == null)
        {
            tutorialTable = TableManager.instance.GetLoadedTable<TutorialTable>("tutorial");
        }

        // The cast relies on TUTORIAL_STEP sharing numeric values with TUTORIAL_STATE. For
        // example, ATTACK's int value becomes the step with that same int.
        tutorialStep = (TUTORIAL_STEP)state;

        switch (state)
        {
            case TUTORIAL_STATE.ATTACK:
                // ATTACK brackets the UI opening with TutorialEvent false before it and true after
                // it. The tap handler is registered before the UI opens, so it is already in place
                // when UpdateStep runs.
                EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, TUTORIAL_STATE.ATTACK, false);
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleTapAttack, OnBattleTapAttack);
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI());
                yield return Timing.WaitUntilDone(currentHandle);
                EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, TUTORIAL_STATE.ATTACK, true);
                break;
            case TUTORIAL_STATE.PROGRESS:
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI());
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.CHARACTER_LV_UP:
                currentHandle = Timing.RunCoroutine(StartWaitPlayerCloseUI());
                yield return Timing.WaitUntilDone(currentHandle);
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag));
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.SKILL_BTN:
                // autoClearTime is set only in this branch, before the wait, so its value applies
                // to this tutorial's run.
                autoClearTime = 10;
                currentHandle = Timing.RunCoroutine(StartWaitPlayerCloseUI());
                yield return Timing.WaitUntilDone(currentHandle);
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag));
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.BOSS_BATTLE:
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI());
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.SKILL_BREAK:
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, OnBattleMobAnimEvent);
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI());
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.HOME_TOP_QUEST:
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag));
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.GOD_REALM:
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag));
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.WEAPON_LV_UP:
                {
                    currentHandle = Timing.RunCoroutine(StartWaitPlayerCloseUI());
                    yield return Timing.WaitUntilDone(currentHandle);

                    // The flag is checked again after the wait, which can last any length of time,
                    // so a state completed in the meantime is not shown twice.
                    if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
                    {
                        yield break;
                    }
                    EventManager.instance.SendEvent(EventManager.EventID.MenuUiLockCloseState, true);
                    currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag));
                    yield return Timing.WaitUntilDone(currentHandle);
                }
                break;
            case TUTORIAL_STATE.RETURN_BATTLE:
                currentHandle = Timing.RunCoroutine(StartWaitPlayerCloseUI());
                yield return Timing.WaitUntilDone(currentHandle);
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag));
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.SUMMON_PARTNER:
                currentHandle = Timing.RunCoroutine(StartWaitPlayerCloseUI());
                yield return Timing.WaitUntilDone(currentHandle);

                // A player who already has a partner gets the state saved as done and skips the
                // tutorial entirely. Neither UpdateStep nor the analytics calls run in that case.
                if (ZalvanoPlayerData.instance.CurrentPartnerID != 0)
                {
                    SaveTutorial(state);
                    yield break;
                }

                if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
                {
                    yield break;
                }
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag));
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.SKILL_RUNE:
                currentHandle = Timing.RunCoroutine(StartWaitPlayerCloseUI());
                yield return Timing.WaitUntilDone(currentHandle);

                if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
                {
                    yield break;
                }
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiLockCloseState, true);
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag));
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.FREE_MOON_MOON:
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI());
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.FREE_MOON_MOON2:
                // The settings event is sent before the wait, so it takes effect while the player
                // still has UI open.
                EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, false, true);
                currentHandle = Timing.RunCoroutine(StartWaitPlayerCloseUI());
                yield return Timing.WaitUntilDone(currentHandle);
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag));
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.FREE_CHEST:
                // Sub-menus are closed directly here instead of waiting for the player to close
                // them.
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag));
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.RATING:
                {
                    // OpenUI is not awaited, so the branch falls through to the common tail at
                    // once while the dialog stays open. The confirm and cancel callbacks run
                    // later, independently of this coroutine.
                    UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (ui) =>
                    {
                        ui.Setup(LocalizationManager.instance.GetString(L10N_TUTO_END_RATING), null, () =>
                        {
                            string url = string.Empty;
                            string id = string.Empty;
                            // The store URL is built by replacing the "{0}" placeholder with
                            // Application.identifier. The URL is opened only when the result is
                            // non-empty; otherwise a warning is logged.
                            url = AndroidRatingURI.Replace("{0}", Application.identifier);

                            if (!string.IsNullOrEmpty(url))
                            {
                                Application.OpenURL(url);
                            }
                            else
                            {
                                Debug.LogWarning("Unable to open URL, invalid OS");
                            }
                        },
                        () =>
                        {
                            Debug.Log("OnClickBtnCancel: cancel");
                        } );
                    });
                }
                break;
            case TUTORIAL_STATE.REALM:
                // From REALM onward the UI is opened with false as the first argument, unlike the
                // earlier states that pass true.
                currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag));
                yield return Timing.WaitUntilDone(currentHandle);
                break;
            case TUTORIAL_STATE.LV20_SHOP_BUNDLE:
                {
                    // Waits one second before waiting on the player's UI. LV40_SHOP_BUNDLE and
                    // PLATINUM_TRIAL use the same sequence.
                    yield return Timing.WaitForSeconds(1.0f);
                    currentHandle = Timing.RunCoroutine(StartWaitPlayerCloseUI());
                    yield return Timing.WaitUntilDone(currentHandle);
                    currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag));
                    yield return Timing.WaitUntilDone(currentHandle);
                }
                break;
            case TUTORIAL_STATE.LV40_SHOP_BUNDLE:
                {
                    yield return Timing.WaitForSeconds(1.0f);
                    currentHandle = Timing.RunCoroutine(StartWaitPlayerCloseUI());
                    yield return Timing.WaitUntilDone(currentHandle);
                    currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag));
                    yield return Timing.WaitUntilDone(currentHandle);
                    
                }
                break;
            case TUTORIAL_STATE.PLATINUM_TRIAL:
                {
                    yield return Timing.WaitForSeconds(1.0f);
                    currentHandle = Timing.RunCoroutine(StartWaitPlayerCloseUI());
                    yield return Timing.WaitUntilDone(currentHandle);
                    currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag));
                    yield return Timing.WaitUntilDone(currentHandle);
                }
                break;
            case TUTORIAL_STATE.PLATINUM_TRIAL_RANK:
                {
                    currentHandle = Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag));
                    yield return Timing.WaitUntilDone(currentHandle);
                }
                break;
            // Unlisted states do no preparation and go straight to the common tail.
            default:
                break;
        }

        // Resets the shared progress fields that UpdateStep reads, so values left by a previous
        // tutorial do not carry into this one.
        count = 0;
        isClear = false;
        isTargetDead = false;
        TargetUIloadingComplete = false;
        // Both the begin and complete events carry the step's int value as a string.
        ZalvanoAnalyticsManager.LogTutorial("begin", ((int)tutorialStep).ToString());
        // UpdateStep drives the tutorial's actual progression. This coroutine blocks on it, so
        // saving and the complete log happen only after it finishes.
        currentHandle = Timing.RunCoroutine(UpdateStep());
        yield return Timing.WaitUntilDone(currentHandle);

        // If this coroutine is stopped before reaching this point, the state is never saved and
        // can start again later.
        SaveTutorial(state);

        ZalvanoAnalyticsManager.LogTutorial("complete", ((int)tutorialStep).ToString());

        // Setting the step back to NONE marks that no tutorial step is currently active.
        tutorialStep = TUTORIAL_STEP.NONE;
        // 종료.
        yield break;
    }
}
