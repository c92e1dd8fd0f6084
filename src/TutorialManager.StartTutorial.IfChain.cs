/*
 * Runs one tutorial as a MEC coroutine. It first checks whether the tutorial should run at all,
 * then does setup that depends on the state, then drives UpdateStep and records the result. The
 * run stops early if tutorials are ignored, if this state's flag is already in the player's
 * completed list, or if another tutorial UI is open or pending. Most states wait for the player to
 * close menus and then open the tutorial UI. Some also register battle event callbacks or send UI
 * events first. After setup, every run that isn't stopped early resets the per-run fields, runs
 * UpdateStep to completion, saves the flag and sets the step back to NONE.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public partial class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Callers must start this through Timing.RunCoroutine, since it yields MEC float waits rather
    /// than Unity coroutine instructions.
    /// </summary>
    IEnumerator<float> StartTutorial(TutorialManager.TUTORIAL_STATE state)
    {
        Debug.Log("!! TutorialManager StartTutorial ===========" + state.ToString());

        if (SeniaDefineScriptableObject.instance.IgnoreTutorial)
        {
            yield break;
        }
        // Completed tutorials are stored as the integer value of their state, so a state already
        // in the list never runs again.
        if ((SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)))
        {
            yield break;
        }
        // Only one tutorial can be active at a time; a pending close-wait or a live tutorial UI
        // blocks a new one.
        if (this.isWaitingPlayerCloseUI || this.currentTutorialUI != null)
        {
            yield break;
        }
        // The table is loaded lazily on the first tutorial and then kept for later runs.
        if (this.tutorialTable == null)
            this.tutorialTable = TableManager.instance.GetLoadedTable<TutorialTable>("tutorial");

        // The step is taken by casting the state, so the two enums must share numeric values. An
        // early exit after this point leaves tutorialStep at this value, because only the end of
        // the method sets it back to NONE.
        this.tutorialStep = (TutorialManager.TUTORIAL_STEP)state;
        if (state != TutorialManager.TUTORIAL_STATE.ATTACK)
        {
            if (state == TutorialManager.TUTORIAL_STATE.PROGRESS)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, null), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)
            {
                // The tutorial UI opens only after the player has closed whatever menu is up.
                // UpdateTutoCompleteFlag is passed as the callback for that UI.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI(), Segment.Update));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.SKILL_BTN)
            {
                // Sets a 10 second auto-clear time for this tutorial only.
                this.autoClearTime = 10f;
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI(), Segment.Update));

                // Listens for skill use so the tutorial can react when the player actually fires a
                // skill.
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, new EventManager.EventCallBack(this.OnBattleSkillStart));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.BOSS_BATTLE)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, null), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.SKILL_BREAK)
            {
                // Registers two callbacks here, mob animation events and skill start, and the
                // skill-break tutorial depends on both.
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, new EventManager.EventCallBack(this.OnBattleMobAnimEvent));
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, new EventManager.EventCallBack(this.OnBattleSkillStart));

                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, null), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.HOME_TOP_QUEST)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.GOD_REALM)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI(), Segment.Update));

                // The flag is checked again because it may have been set while this coroutine
                // waited for the player to close the UI.
                if (SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state))
                {
                    yield break;
                }

                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.RETURN_BATTLE)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI(), Segment.Update));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI(), Segment.Update));

                // A player who already has a partner counts as having finished this tutorial. The
                // flag is saved without showing any UI, and UpdateStep is skipped.
                if (SeniaPlayerData.instance.CurrentPartnerID != 0)
                {
                    this.SaveTutorial(state);
                    yield break;
                }

                if (SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state))
                {
                    yield break;
                }

                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.SKILL_RUNE)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI(), Segment.Update));

                if (SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state))
                {
                    yield break;
                }

                // Locks menu closing before the rune tutorial UI opens, so the player can't
                // dismiss the menu the tutorial points at.
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiLockCloseState, new object[]
                {
                    true
                });

                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, null), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON2)
            {
                // Sends the settings event with the arguments false and true before waiting for
                // the UI to close.
                EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, new object[]
                {
                    false,
                    true
                });
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI(), Segment.Update));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.FREE_CHEST)
            {
                // A zero-second wait only yields one frame, so this state does no setup and goes
                // straight on to UpdateStep.
                yield return Timing.WaitForSeconds(0f);
            }
            else if (state == TutorialManager.TUTORIAL_STATE.RATING)
            {
                // The rating prompt opens without being awaited, so the coroutine carries on into
                // UpdateStep while the dialog is still showing.
                UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui)
                {
                    ui.Setup(LocalizationManager.instance.GetString(L10N_TUTO_END_RATING, true), null, delegate
                    {
                        string text = string.Empty;

                        // The "{0}" placeholder in the rating URI template is replaced with the
                        // app's bundle identifier.
                        text = AndroidRatingURI.Replace("{0}", Application.identifier);

                        if (!string.IsNullOrEmpty(text))
                        {
                            Application.OpenURL(text);
                        }
                        else
                        {
                            Debug.LogWarning("Unable to open URL, invalid OS");
                        }
                    }, delegate
                    {
                        Debug.Log("OnClickBtnCancel: cancel");
                    });
                },
                UIManager.TransferEffect.FADE, false);
            }
            else if (state == TutorialManager.TUTORIAL_STATE.REALM)
            {
                // No Segment is passed here, so Timing's default segment is used instead of
                // Update.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.LV20_SHOP_BUNDLE)
            {
                // Waits one second before checking for open UI, giving the screen that triggered
                // the bundle time to settle.
                yield return Timing.WaitForSeconds(1f);
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI(), Segment.Update));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state == TutorialManager.TUTORIAL_STATE.LV40_SHOP_BUNDLE)
            {
                yield return Timing.WaitForSeconds(1f);
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI(), Segment.Update));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
            else if (state != TutorialManager.TUTORIAL_STATE.PLATINUM_TRIAL)
            {
                if (state == TutorialManager.TUTORIAL_STATE.PLATINUM_TRIAL_RANK)
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                }
            }
            else
            {
                // PLATINUM_TRIAL uses the same one-second delay, close-wait and open sequence as
                // the shop bundle states.
                yield return Timing.WaitForSeconds(1f);
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI(), Segment.Update));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag)), Segment.Update));
            }
        }
        else
        {
            // The ATTACK tutorial is bracketed by TutorialEvent messages: false before the UI
            // opens and true once opening has finished.
            EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, new object[]
            {
                TutorialManager.TUTORIAL_STATE.ATTACK,
                false
            });

            // Tap attacks are observed through this callback, which is registered before the UI so
            // no tap is missed.
            EventManager.instance.RegisterEvent(EventManager.EventID.BattleTapAttack, new EventManager.EventCallBack(this.OnBattleTapAttack));
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, null), Segment.Update));

            EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, new object[]
            {
                TutorialManager.TUTORIAL_STATE.ATTACK,
                true
            });
        }

        // The per-run counters and flags are cleared before UpdateStep starts, so values from an
        // earlier tutorial don't carry over.
        this.count = 0;
        this.isClear = false;
        this.isTargetDead = false;
        this.TargetUIloadingComplete = false;
        // The step is logged as its integer value in string form, so a step with value 3 is sent
        // as "3".
        SeniaAnalyticsManager.LogTutorial("begin", ((int)this.tutorialStep).ToString());
        // Control stays here until UpdateStep finishes. Only after that is the tutorial counted as
        // done.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.UpdateStep(), Segment.Update));

        // The completion flag is saved only after UpdateStep has finished, so a tutorial cut short
        // before this line can run again later.
        this.SaveTutorial(state);
        SeniaAnalyticsManager.LogTutorial("complete", ((int)this.tutorialStep).ToString());
        // Returning the step to NONE marks that no tutorial is in progress.
        this.tutorialStep = TutorialManager.TUTORIAL_STEP.NONE;
        
        yield break;
    }
}
