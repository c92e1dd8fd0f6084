/*
 * Runs one tutorial for a given TUTORIAL_STATE as a MEC coroutine. It exits early if tutorials are
 * disabled, this one is already flagged done, or another tutorial UI is pending or open. Otherwise
 * it sets the shared tutorialStep, runs the setup for that state, resets the shared progress
 * fields, and waits on UpdateStep. It then saves the state and clears tutorialStep to NONE. Setup
 * can register battle event handlers, send UI events, wait on StartWaitPlayerCloseUI, and open the
 * tutorial UI through StartOpenTutorialUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using MovementEffects;
using UnityEngine.Advertisements;

public partial class TutorialManager : MonoBehaviour
{
	IEnumerator<float> StartTutorial(TUTORIAL_STATE state)
	{
        Debug.Log("!! TutorialManager StartTutorial ===========" + state.ToString());
        if (SeniaDefineScriptableObject.instance.IgnoreTutorial)
		{
			yield break;
		}

		// The state's int value is the key in the saved flag list, so a state recorded by
		// SaveTutorial never runs again.
		if (SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state))
		{
			yield break;
		}

        // Only one tutorial can be in progress. A call that arrives while one is waiting or shown
        // is dropped rather than queued.
        if (isWaitingPlayerCloseUI || currentTutorialUI != null)
        {
            yield break;
        }

        // The table is loaded on first use and cached in the field for later calls.
        if(tutorialTable == null)
        {
            tutorialTable = TableManager.instance.GetLoadedTable<TutorialTable>("tutorial");
        }

        // The cast keeps the number and not the name, so TUTORIAL_STEP values must line up with
        // TUTORIAL_STATE values. Early exits above leave tutorialStep as it was.
        tutorialStep = (TUTORIAL_STEP)state;

		switch (state)
		{
			case TUTORIAL_STATE.ATTACK:
				{
					// TutorialEvent is sent with false before the UI opens and with true after
					// StartOpenTutorialUI finishes. The tap-attack handler is registered before
					// the UI appears.
					EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, new object[] { TUTORIAL_STATE.ATTACK, false });
					EventManager.instance.RegisterEvent(EventManager.EventID.BattleTapAttack, OnBattleTapAttack);
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
					EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, new object[] { TUTORIAL_STATE.ATTACK, true });
				}
				break;

			case TUTORIAL_STATE.PROGRESS:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
				}
				break;

			case TUTORIAL_STATE.CHARACTER_LV_UP:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
				}
				break;

			case TUTORIAL_STATE.SKILL_BTN:
				{
					// Sets the shared autoClearTime to 10 seconds for this state only. No other
					// case here resets it.
					autoClearTime = 10f;
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
					EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
				}
				break;

			case TUTORIAL_STATE.BOSS_BATTLE:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
				}
				break;

			case TUTORIAL_STATE.SKILL_BREAK:
				{
					EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, OnBattleMobAnimEvent);
					EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
				}
				break;

			case TUTORIAL_STATE.HOME_TOP_QUEST:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
				}
				break;

			case TUTORIAL_STATE.GOD_REALM:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
				}
				break;

			case TUTORIAL_STATE.WEAPON_LV_UP:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));

					// The wait for the player to close UI can take a while, so the done flag is
					// checked again. It may have been set during that time.
					if (SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state))
					{
						yield break;
					}

					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
				}
				break;

			case TUTORIAL_STATE.RETURN_BATTLE:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
				}
				break;
			case TUTORIAL_STATE.SUMMON_PARTNER:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));

					// A nonzero partner ID means a partner already exists. The tutorial is saved
					// as done without showing it and without reaching the shared steps below.
					if (SeniaPlayerData.instance.CurrentPartnerID != 0)
					{
						SaveTutorial(state);
						yield break;
					}
					else
					{
						if (SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state))
						{
							yield break;
						}

						yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
					}
				}
				break;
			case TUTORIAL_STATE.SKILL_RUNE:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));

					if (SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state))
                    {
						yield break;
                    }

					// The menu close lock is sent after the flag recheck, so a skipped tutorial
					// never sets it.
					EventManager.instance.SendEvent(EventManager.EventID.MenuUiLockCloseState, new object[] { true });

					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                }
				break;
			case TUTORIAL_STATE.FREE_MOON_MOON:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
				}
				break;
			case TUTORIAL_STATE.FREE_MOON_MOON2:
				{
					// Sends SettingsEnableMoonMoon with false and true before waiting, so the
					// setting changes even while other UI is still open.
					EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, new object[] { false, true });
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
				}
				break;
			case TUTORIAL_STATE.FREE_CHEST:
				{
					// This state opens no tutorial UI. After a zero-second wait it runs
					// GoNextTutoStep(false, true, true) and then goes on to UpdateStep.
					yield return Timing.WaitForSeconds(0.0f);
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep(false, true, true)));
				}
				break;
			case TUTORIAL_STATE.RATING:
				{
					// The dialog is opened without yielding, so the code falls straight through to
					// UpdateStep while the dialog is still open.
					UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (ui) => {
						ui.Setup(LocalizationManager.instance.GetString(L10N_TUTO_END_RATING, true), null, () =>
						{
							string url = string.Empty;
							// "{0}" in AndroidRatingURI is replaced with the app's identifier. An
							// empty result logs a warning instead of opening a URL.
							url = AndroidRatingURI.Replace("{0}", Application.identifier);

							if (!string.IsNullOrEmpty(url))
							{
								Application.OpenURL(url);
							}
							else
							{
								Debug.LogWarning("Unable to open URL, invalid OS");
							}
						}, () =>
						{
							Debug.Log("OnClickBtnCancel: cancel");
						});
					}, UIManager.TransferEffect.FADE, false);
				}
				break;
			case TUTORIAL_STATE.REALM:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                }
				break;
			case TUTORIAL_STATE.LV20_SHOP_BUNDLE:
				{
					// These three states first wait one second, then wait for open UI to close,
					// then show the tutorial.
					yield return Timing.WaitForSeconds(1.0f);
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
				}
                break;
			case TUTORIAL_STATE.LV40_SHOP_BUNDLE:
				{
					yield return Timing.WaitForSeconds(1.0f);
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));

				}
				break;
            case TUTORIAL_STATE.PLATINUM_TRIAL:
                {
					yield return Timing.WaitForSeconds(1.0f);
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));

				}
				break;

			case TUTORIAL_STATE.PLATINUM_TRIAL_RANK:
				{
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                }
				break;
		}

		// Progress fields shared with UpdateStep are reset here, after setup and before it runs,
		// so no value carries over from an earlier tutorial.
		count = 0;
		isClear = false;
		isTargetDead = false;
		TargetUIloadingComplete = false;

        SeniaAnalyticsManager.LogTutorial("begin", ((int)tutorialStep).ToString());

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(UpdateStep()));

		// The state is recorded as done only after UpdateStep finishes. A run stopped before this
		// point stays unflagged and can start again.
		SaveTutorial(state);

        SeniaAnalyticsManager.LogTutorial("complete", ((int)tutorialStep).ToString());

        // NONE marks that no tutorial is active. The "complete" log above still reads the step
        // number before it is cleared.
        tutorialStep = TUTORIAL_STEP.NONE;
	}
}
