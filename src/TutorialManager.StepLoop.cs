/*
 * Runs the tutorial as a coroutine loop on the MovementEffects Timing scheduler. Each frame it
 * looks at tutorialStep and, depending on the step, waits for isClear, a counter, a countdown or a
 * fixed delay, and then either advances with GoNextTutoStep or ends the loop and calls
 * OnCloseTutorialUI. GoNextTutoStep logs the change, increments tutorialStep, hides the current
 * step UI, and can wait until a target UI reports loaded, with a 10-second timeout as the limit.
 * It then sets up the next step from tutorialTable and passes UpdateTutoCompleteFlag as the
 * callback. The loop and the transition share tutorialStep, isClear, count and the target-UI
 * loading flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using MovementEffects;
using UI;

public partial class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Makes one switch pass per frame until isDone is set. Steps that wait on isClear or count
    /// simply fall through to the frame wait at the end and check again on the next pass.
    /// </summary>
    private IEnumerator<float> OnStartTutorial()
    {
        bool isDone = false;
        while (!isDone)
        {
            switch (tutorialStep)
            {
                // Quest steps 1 to 5 advance without waiting for a target UI to load. Step 6
                // passes waitNextUI true, so the transition blocks until the next screen reports
                // loaded or times out.
                case TUTORIAL_STEP.STEP_HOME_TOP_QUEST_1:
                case TUTORIAL_STEP.STEP_HOME_TOP_QUEST_2:
                case TUTORIAL_STEP.STEP_HOME_TOP_QUEST_3:
                case TUTORIAL_STEP.STEP_HOME_TOP_QUEST_4:
                case TUTORIAL_STEP.STEP_HOME_TOP_QUEST_5:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, true, true)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_HOME_TOP_QUEST_6:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(true, true, true)));
                    }
                    break;

                // Last step of the quest chain. It hides the step UI fully (onlyUpdateCanvas
                // false) and ends the loop without reading another table entry.
                case TUTORIAL_STEP.STEP_HOME_TOP_QUEST_7:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));
                        yield return Timing.WaitForSeconds(0.2f);
                        isDone = true;
                    }
                    break;

                // Purely timed: the loop ends 3 seconds after this step is reached, whatever the
                // player does.
                case TUTORIAL_STEP.STEP_PROGRESS:
                    yield return Timing.WaitForSeconds(3f);
                    isDone = true;
                    break;

                // count is not changed in this file. This step waits for it to reach 10, then
                // resets it so that STEP_ATTACK_2 counts its own 10 from zero.
                case TUTORIAL_STEP.STEP_ATTACK_1:
                    if (count >= 10)
                    {
                        count = 0;
                        // Advances inline rather than through GoNextTutoStep, so no analytics are
                        // logged, isClear is not reset, and Setup gets no completion callback and
                        // leaves the buttons enabled.
                        tutorialStep = tutorialStep + 1;
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));

                        // Looks up the new step's data by the enum's integer value, so the table
                        // must hold an entry for STEP_ATTACK_2.
                        TutorialData tutorialData = tutorialTable.dicTableData[(int)tutorialStep];
                        currentTutorialUI.Setup(tutorialData, false, null);
                    }
                    break;

                case TUTORIAL_STEP.STEP_ATTACK_2:
                    if (count >= 10)
                    {
                        // Removes the tap handler once the second 10 are reached, so further taps
                        // no longer feed count after the tutorial part ends.
                        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleTapAttack, OnBattleTapAttack);
                        isDone = true;
                    }
                    break;

                case TUTORIAL_STEP.STEP_CHARACTER_LV_UP_1:
                    if (isClear)
                    {
                        // Registers OnTargetEventClear for CharacterLevelup before moving on, so
                        // STEP_CHARACTER_LV_UP_2 can be cleared by a level-up. That step removes
                        // the handler again when it finishes.
                        EventManager.instance.RegisterEvent(EventManager.EventID.CharacterLevelup, OnTargetEventClear);
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, true, true)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_CHARACTER_LV_UP_2:
                    if (isClear)
                    {
                        EventManager.instance.UnRegisterEvent(EventManager.EventID.CharacterLevelup, OnTargetEventClear);
                        isDone = true;
                    }
                    break;

                case TUTORIAL_STEP.STEP_SKILL_BTN_1:
                    // Counts down by each frame's delta time, so the value is in seconds. For
                    // example, 3 at entry forces isClear after about 3 seconds even if the player
                    // never starts a skill.
                    autoClearTime -= Time.deltaTime;
                    if (autoClearTime <= 0f)
                    {
                        isClear = true;
                    }
                    if (isClear)
                    {
                        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
                        // All three flags are false, so the next step appears without waiting for
                        // a target UI and with buttons left usable.
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, false, false)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_SKILL_BTN_2:
                    yield return Timing.WaitForSeconds(5f);
                    isDone = true;
                    break;

                // Advances after 5 seconds on its own, with no player action needed.
                case TUTORIAL_STEP.STEP_BOSS_BATTLE_1:
                    yield return Timing.WaitForSeconds(5f);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, false, false)));
                    break;

                case TUTORIAL_STEP.STEP_BOSS_BATTLE_2:
                    yield return Timing.WaitForSeconds(5f);
                    isDone = true;
                    break;

                // Has two exits. Clearing advances to STEP_SKILL_BREAK_2, while a dead target ends
                // the tutorial without showing that step. isClear is checked first, so if both are
                // true the step advances.
                case TUTORIAL_STEP.STEP_SKILL_BREAK_1:
                    if (isClear)
                    {
                        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobAnimEvent, OnBattleMobAnimEvent);
                        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, false, false)));
                    }
                    else if (isTargetDead)
                    {
                        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobAnimEvent, OnBattleMobAnimEvent);
                        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
                        isDone = true;
                    }
                    break;

                case TUTORIAL_STEP.STEP_SKILL_BREAK_2:
                    yield return Timing.WaitForSeconds(5f);
                    isDone = true;
                    break;

                // Weapon steps 1 to 3 wait for the target UI to load before the next step is set
                // up. Step 4 only refreshes the canvas.
                case TUTORIAL_STEP.STEP_WEAPON_LV_UP_1:
                case TUTORIAL_STEP.STEP_WEAPON_LV_UP_2:
                case TUTORIAL_STEP.STEP_WEAPON_LV_UP_3:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(true, true, true)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_WEAPON_LV_UP_4:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, true, true)));
                    }
                    break;

                // Both weapon steps 5 and 6 wait 5 seconds. Step 5 then advances to 6, and step 6
                // closes the UI and ends the loop.
                case TUTORIAL_STEP.STEP_WEAPON_LV_UP_5:
                    yield return Timing.WaitForSeconds(5f);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, false, false)));
                    break;

                case TUTORIAL_STEP.STEP_WEAPON_LV_UP_6:
                    yield return Timing.WaitForSeconds(5f);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));
                    yield return Timing.WaitForSeconds(0.2f);
                    isDone = true;
                    break;

                case TUTORIAL_STEP.STEP_RETURN_BATTLE:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));
                        yield return Timing.WaitForSeconds(0.2f);
                        isDone = true;
                    }
                    break;

                // Partner steps 1 to 3 wait for the next screen to load. Step 4 advances without
                // that wait, and step 5 advances with no flags set at all.
                case TUTORIAL_STEP.STEP_SUMMON_PARTNER_1:
                case TUTORIAL_STEP.STEP_SUMMON_PARTNER_2:
                case TUTORIAL_STEP.STEP_SUMMON_PARTNER_3:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(true, true, true)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_SUMMON_PARTNER_4:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, true, true)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_SUMMON_PARTNER_5:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, false, false)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_SUMMON_PARTNER_6:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));
                        yield return Timing.WaitForSeconds(0.2f);
                        isDone = true;
                    }
                    break;

                // God realm steps 1 to 3 each wait for a target UI to load. Step 4 ends the loop
                // once it is cleared.
                case TUTORIAL_STEP.STEP_GOD_REALM_1:
                case TUTORIAL_STEP.STEP_GOD_REALM_2:
                case TUTORIAL_STEP.STEP_GOD_REALM_3:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(true, true, true)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_GOD_REALM_4:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));
                        yield return Timing.WaitForSeconds(0.2f);
                        isDone = true;
                    }
                    break;

                case TUTORIAL_STEP.STEP_SKILL_RUNE_1:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, true, true)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_SKILL_RUNE_2:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, false, false)));
                        // Sent only after the next step has been set up, passing false as the
                        // lock-close state.
                        EventManager.instance.SendEvent(EventManager.EventID.MenuUiLockCloseState, new object[] { false });
                    }
                    break;

                case TUTORIAL_STEP.STEP_SKILL_RUNE_3:
                    yield return Timing.WaitForSeconds(5f);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));
                    yield return Timing.WaitForSeconds(0.2f);
                    isDone = true;
                    break;

                // Each of these steps advances after 5 seconds, so going from step 1 to step 4
                // takes at least 15 seconds.
                case TUTORIAL_STEP.STEP_FREE_MOON_MOON_1:
                case TUTORIAL_STEP.STEP_FREE_MOON_MOON_2:
                case TUTORIAL_STEP.STEP_FREE_MOON_MOON_3:
                    yield return Timing.WaitForSeconds(5f);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, false, false)));
                    break;

                case TUTORIAL_STEP.STEP_FREE_MOON_MOON_4:
                    // Sends the settings event with two true arguments, then stores an end time 10
                    // minutes from now as Unix time. For example, a UtcNow of 12:00 stores the
                    // Unix value for 12:10. Both calls run once, because the loop then ends.
                    EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, new object[] { true, true });
                    long endingTime = SeniaPlayerData.ToUnixTime(DateTime.UtcNow.AddMinutes(10d));
                    SeniaPlayerData.instance.tutorialMoonMoonEndingTime = endingTime;
                    yield return Timing.WaitForSeconds(5f);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));
                    yield return Timing.WaitForSeconds(0.2f);
                    isDone = true;
                    break;

                case TUTORIAL_STEP.STEP_FREE_MOON_MOON_5:
                    if (isClear)
                    {
                        // Waits for the next UI to load but hides the whole current step UI, not
                        // just its canvas, and leaves buttons enabled.
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(true, false, false)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_FREE_MOON_MOON_6:
                    yield return Timing.WaitForSeconds(5f);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));
                    yield return Timing.WaitForSeconds(0.2f);
                    isDone = true;
                    break;

                case TUTORIAL_STEP.STEP_FREE_CHEST_1:
                case TUTORIAL_STEP.STEP_FREE_CHEST_2:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(true, true, true)));
                    }
                    break;

                case TUTORIAL_STEP.STEP_FREE_CHEST_3:
                case TUTORIAL_STEP.STEP_REALM:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));
                        yield return Timing.WaitForSeconds(0.2f);
                        isDone = true;
                    }
                    break;

                // When these steps are not cleared, each pass waits 1 second and adds to count.
                // Once count reaches 5 the step clears itself, so the wait is counted from count's
                // current value.
                case TUTORIAL_STEP.STEP_LV20_SHOP_BUNDLE:
                case TUTORIAL_STEP.STEP_LV40_SHOP_BUNDLE:
                case TUTORIAL_STEP.STEP_PLATINUM_TRIAL:
                case TUTORIAL_STEP.STEP_PLATINUM_TRIAL_RANK:
                    if (isClear)
                    {
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(false)));
                        yield return Timing.WaitForSeconds(0.2f);
                        isDone = true;
                    }
                    else
                    {
                        yield return Timing.WaitForSeconds(1f);
                        count++;
                        if (count >= 5)
                        {
                            isClear = true;
                        }
                    }
                    break;

                // Any step not listed ends the loop at once and closes the tutorial UI.
                default:
                    isDone = true;
                    break;
            }

            // Yields at least one frame per pass, so polling steps never spin within a single
            // frame.
            yield return Timing.WaitForOneFrame;
        }

        // Reached only after some step sets isDone.
        OnCloseTutorialUI();
    }

    #region Coroutine Function
	/// <summary>
	/// waitNextUI blocks until the next screen reports loaded, onlyUpdateCanvas is passed through
	/// to UnactiveTutorialStep, and disableBtns is passed to Setup for the new step.
	/// </summary>
	IEnumerator<float> GoNextTutoStep(bool waitNextUI, bool onlyUpdateCanvas, bool disableBtns)
    {
        if(waitNextUI)
        {
            // Cleared before the step changes, so only a load reported after this point ends the
            // wait below.
            TargetUIloadingComplete = false;
            TargetUIState = TARGET_UI_STATE.WAIT_LOAD;
        }
        // Turning on raycastTarget makes the block image catch pointer input during the
        // transition. isClear is reset so the next step starts uncleared.
        currentTutorialUI.imgBlock.raycastTarget = true;
        isClear = false;

		// Logs the old step as complete before the increment and the new step as begun after it,
		// so every transition records both indices.
		ZalvanoAnalyticsManager.LogTutorial("complete", ((int)tutorialStep).ToString());

		tutorialStep = tutorialStep + 1;

		ZalvanoAnalyticsManager.LogTutorial("begin", ((int)tutorialStep).ToString());

		yield return Timing.WaitUntilDone(Timing.RunCoroutine(currentTutorialUI.UnactiveTutorialStep(onlyUpdateCanvas)));

		if ( waitNextUI )
		{
			// If the target UI never reports loaded, the timeout sets the flag after 10 seconds so
			// the loop below cannot wait forever. When loading finishes first, the timeout is
			// killed.
			coroutineOnStartTimeOut = Timing.RunCoroutine(WaitUiTimeOut(10.0f));

			while ( !TargetUIloadingComplete )
			{
				yield return Timing.WaitForOneFrame;
			}
			// 코루틴 타임 아웃을 꺼준다
			Timing.KillCoroutines(coroutineOnStartTimeOut);
			TargetUIState = TARGET_UI_STATE.NONE;
		}

		// OnStart
		TutorialData onStart;
		// tutorialStep has already been incremented, so this reads the entry for the step about to
		// be shown.
		onStart = tutorialTable.dicTableData[(int)tutorialStep];
		// 넥스트 튜토리얼 셋업
		currentTutorialUI.Setup(onStart, disableBtns, UpdateTutoCompleteFlag);

		// A short pause after setup before control returns to the step loop.
		yield return Timing.WaitForSeconds(0.2f);
	}
	
	/// <summary>
	/// Only sets the flag the transition is waiting on, which makes the transition go ahead as if
	/// loading had finished.
	/// </summary>
	IEnumerator<float> WaitUiTimeOut(float time)
	{
		yield return Timing.WaitForSeconds(time);
		TargetUIloadingComplete = true;
	}
	#endregion

    /// <summary>
    /// isWaitingPlayerCloseUI stays true while UIManager still lists open UI data. The list is
    /// polled every frame, and once it is empty a close-all-sub event is sent with no arguments.
    /// </summary>
    IEnumerator<float> WaitPlayerCloseUI()
    {
        isWaitingPlayerCloseUI = true;

        while(UIManager.instance.UiDataList.Count > 0)
        {
            yield return Timing.WaitForOneFrame;
        }

        EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub, new object[]{});

        isWaitingPlayerCloseUI = false;
    }
}
