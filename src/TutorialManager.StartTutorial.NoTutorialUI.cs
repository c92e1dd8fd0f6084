/*
 * Runs one tutorial state as a MovementEffects coroutine, awaiting each nested coroutine through
 * Timing.WaitUntilDone. Guards first skip the state when tutorials are switched off, when the
 * state's int is already in ListTutorialFlag, or when another tutorial is waiting or open. A
 * switch on the state then prepares it: it sends or registers events, waits for the player to
 * close open UI or for a delay, and opens the tutorial UI. Unless a branch exits early with yield
 * break, a shared tail resets the step fields, logs "begin", awaits UpdateStep, saves the state,
 * logs "complete" and returns tutorialStep to NONE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public partial class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Returns IEnumerator&lt;float&gt; for the Timing scheduler. Any yield break ends the run
    /// before the shared tail, so nothing is saved or logged in that case.
    /// </summary>
    public IEnumerator<float> StartTutorial(TUTORIAL_STATE state)
    {
        Debug.Log("!! TutorialManager StartTutorial ===========" + state.ToString());

        // A global setting in the define asset turns off every tutorial state at once.
        if (ZalvanoDefineScriptableObject.instance.IgnoreTutorial)
            yield break;

        // Flags are stored as the state's int value, so a state already in the list never runs
        // again.
        if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
            yield break;

        // Keeps tutorials from overlapping. A run is refused while a wait for the player to close
        // UI is in progress or a tutorial UI is still held.
        if (this.isWaitingPlayerCloseUI || this.currentTutorialUI != null)
            yield break;

        // The table is loaded lazily on the first run and cached in the field for later calls.
        if (this.tutorialTable == null)
            this.tutorialTable = TableManager.instance.GetLoadedTable<TutorialTable>("tutorial");
        // The step is set by casting the state's numeric value. Later code reads tutorialStep, and
        // the analytics logs use it as an int.
        this.tutorialStep = (TUTORIAL_STEP)state;

        switch (state)
        {
            case TUTORIAL_STATE.ATTACK:
                {
                    // ATTACK sends TutorialEvent with false before the UI opens and with true
                    // after StartOpenTutorialUI finishes. The tap handler is registered before the
                    // UI opens, so taps made while it is shown are caught.
                    EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, new object[]
                    {
                        TUTORIAL_STATE.ATTACK,
                        false
                    });
                    EventManager.instance.RegisterEvent(EventManager.EventID.BattleTapAttack, new EventManager.EventCallBack(this.OnBattleTapAttack));
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false)));
                    EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, new object[]
                    {
                        TUTORIAL_STATE.ATTACK,
                        true
                    });
                    break;
                }

            case TUTORIAL_STATE.PROGRESS:
                {
                    // PROGRESS and BOSS_BATTLE only open the UI, with false and no completion
                    // callback.
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false)));
                    break;
                }

            case TUTORIAL_STATE.BOSS_BATTLE:
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false)));
                    break;
                }

            case TUTORIAL_STATE.SKILL_BTN:
                {

                    // Only SKILL_BTN sets autoClearTime, here to 10 seconds.
                    this.autoClearTime = 10f;
                    // Waits for the player to close whatever UI is open, then registers the skill
                    // handler before the tutorial UI appears.
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI()));
                    EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, new EventManager.EventCallBack(this.OnBattleSkillStart));
                    // Passes true and UpdateTutoCompleteFlag as the callback, like most branches
                    // that wait for open UI to close first.
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }

            case TUTORIAL_STATE.CHARACTER_LV_UP:
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI()));

                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }

            case TUTORIAL_STATE.WEAPON_LV_UP:
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI()));

                    // The flag is checked again after the wait. The state may have been recorded
                    // while this run was paused, and in that case the UI is not opened.
                    if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
                        yield break;

                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }
            case TUTORIAL_STATE.GOD_REALM:
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }

            case TUTORIAL_STATE.HOME_TOP_QUEST:
                {

                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }

            case TUTORIAL_STATE.SKILL_BREAK:
                {
                    // SKILL_BREAK registers handlers for mob animation events and skill start
                    // before opening the UI without a callback.
                    EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, new EventManager.EventCallBack(this.OnBattleMobAnimEvent));
                    EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, new EventManager.EventCallBack(this.OnBattleSkillStart));
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false)));
                    break;
                }

            case TUTORIAL_STATE.REALM:
                {
                    // REALM passes false together with the completion callback, unlike the true
                    // used by GOD_REALM and similar branches.
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, new UnityEngine.Events.UnityAction(UpdateTutoCompleteFlag))));
                    break;
                }

            case TUTORIAL_STATE.SUMMON_PARTNER:
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI()));

                    // A player who already has a partner skips this tutorial. For example, with
                    // CurrentPartnerID 5 the state is saved and the run ends, so no "begin" or
                    // "complete" event is logged.
                    if (ZalvanoPlayerData.instance.CurrentPartnerID != 0)
                    {
                        SaveTutorial(state);
						yield break;
                    }

					// Same re-check as the other branches after waiting for UI to close.
					if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
						yield break;

                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));

                    break;
                }

            case TUTORIAL_STATE.RETURN_BATTLE:
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI()));
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }

            case TUTORIAL_STATE.SKILL_RUNE:
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI()));

                    if (ZalvanoPlayerData.instance.ListTutorialFlag.Contains((int)state))
                        yield break;

                    // Sends true on MenuUiLockCloseState before the rune tutorial opens. The flag
                    // check just above means the event is sent only when the UI will actually
                    // open.
                    EventManager.instance.SendEvent(EventManager.EventID.MenuUiLockCloseState, new object[] { true });
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }

            case TUTORIAL_STATE.FREE_MOON_MOON:
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false)));
                    break;
                }

            case TUTORIAL_STATE.FREE_MOON_MOON2:
                {
                    // Sends false and true to the MoonMoon settings event before waiting for UI to
                    // close.
                    EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, new object[] { false, true });
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(true, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }

            case TUTORIAL_STATE.LV20_SHOP_BUNDLE:
                {
                    // Delays one second, then waits for open UI to close before showing the bundle
                    // tutorial.
                    yield return Timing.WaitForSeconds(1f);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI()));
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }
            case TUTORIAL_STATE.LV40_SHOP_BUNDLE:
                {
                    yield return Timing.WaitForSeconds(1f);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI()));
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }

            case TUTORIAL_STATE.RATING:
                {
                    // RATING opens a CommonInfoUI dialog with the localized rating message and
                    // does not await it. The switch breaks at once, and the tail runs while the
                    // dialog may still be open.
                    UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui)
                    {
                        ui.Setup(LocalizationManager.instance.GetString(L10N_TUTO_END_RATING, true), null, delegate
                        {
                            // The confirm handler builds the store link by putting
                            // Application.identifier in place of "{0}" in AndroidRatingURI. It
                            // opens the link only if the result is not empty and otherwise logs a
                            // warning.
                            string url = "";

                            url = AndroidRatingURI.Replace("{0}", Application.identifier);

                            if (!string.IsNullOrEmpty(url))
                                Application.OpenURL(url);
                            else
                                Debug.LogWarning("Unable to open URL, invalid OS");
                        },
                        delegate
                        {
                            // Cancel only logs, and closing is left to the dialog itself.
                            Debug.Log("OnClickBtnCancel: cancel");
                        });
                    }, UIManager.TransferEffect.FADE, false);
                    break;
                }

            case TUTORIAL_STATE.FREE_CHEST:
                {
                    // FREE_CHEST opens no UI here. It moves on through GoNextTutoStep with the
                    // flags false, true, true.
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.GoNextTutoStep(false, true, true)));
                    break;
                }

            case TUTORIAL_STATE.PLATINUM_TRIAL:
                {
                    // Same order as the shop bundle branches: a one-second delay, a wait for open
                    // UI to close, then the UI with a completion callback.
                    yield return Timing.WaitForSeconds(1f);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartWaitPlayerCloseUI()));
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }

            case TUTORIAL_STATE.PLATINUM_TRIAL_RANK:
                {
                    // The rank tutorial opens directly, with no delay and no wait for UI to close.
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(false, new UnityEngine.Events.UnityAction(this.UpdateTutoCompleteFlag))));
                    break;
                }

            // Unlisted states skip preparation and go straight to the shared tail.
            default:
                break;
        }

        // Resets the progress fields before UpdateStep starts, so values left from an earlier
        // tutorial cannot carry over.
        this.count = 0;
        this.isClear = false;
        this.isTargetDead = false;
        this.TargetUIloadingComplete = false;
        ZalvanoAnalyticsManager.LogTutorial("begin", ((int)this.tutorialStep).ToString());

        // The state is saved only after UpdateStep's coroutine has finished.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.UpdateStep()));

        this.SaveTutorial(state);
        ZalvanoAnalyticsManager.LogTutorial("complete", ((int)this.tutorialStep).ToString());
        // Resetting to NONE clears the active step after the state has been saved and the
        // completion logged.
        this.tutorialStep = TUTORIAL_STEP.NONE;
    }
}
