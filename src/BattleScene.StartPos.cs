/*
 * Plays the walk-in to the start position of the current area. State_GotoStartPos sets the menu
 * buttons for the selected realm, slides the character in, waits for the partner, scrolls the
 * background through MoveBattleBgLocalX, checks the moon blessing trial, then starts
 * State_ShowNextPhaseMob. Skill button clicks wait until the tap attack ends. WaitAnimEvent waits
 * for an animation event and consumes it, or stops on timeout or when the scene is gone.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public partial class BattleScene : MonoBehaviour {

	public IEnumerator<float> State_GotoStartPos() {
		{
			// The god realm check comes first, so it wins when both realm indexes are set. Both
			// realm branches hide the boss and realm buttons, but only the normal realm marks
			// realmFinder as a challenge.
			if (SeniaPlayerData.instance.SelectGodRealmIdx != -1) {
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, false);
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableJumpToBossBtn, false);
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
				EventManager.instance.SendEvent(EventManager.EventID.OnEnableRealmBtn, false);
			} else if (SeniaPlayerData.instance.SelectRealmIdx != -1) {
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, false);
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableJumpToBossBtn, false);
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
				EventManager.instance.SendEvent(EventManager.EventID.OnEnableRealmBtn, false);
				realmFinder.isChallenge = true;
			} else if (SeniaPlayerData.instance.CanJumpToBossArea) {
				EventManager.instance.SendEvent(EventManager.EventID.OnEnableRealmBtn, true);
			} else {
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
				EventManager.instance.SendEvent(EventManager.EventID.OnEnableRealmBtn, true);
			}
		}
		characterControllerBase.PlayRun();
		// Starts one 1440-unit screen to the left and tweens back over 2 seconds, which is why the
		// next wait is also 2 seconds.
		offsetSenia.transform.localPosition = tmpSeniaOffsetPos - new Vector3(1440, 0, 0); // go to left
		LeanTween.moveLocalX(offsetSenia, tmpSeniaOffsetPos.x, 2);
		yield return Timing.WaitForSeconds(2);
		characterControllerBase.PlayIdle();
		yield return Timing.WaitForSeconds(1);
		// partner 歸位
		if (SeniaPlayerData.instance.CurrentPartnerID != 0) OnSetCurrentPartner();
		// Waits until the partner has finished loading before walking on.
		while (SeniaPlayerData.instance.CurrentPartnerID != 0 && currentPartnerAnimController == null) {
			yield return Timing.WaitForSeconds(0.7f);
		}
		// The check runs after a yield, so this always waits at least one frame, even when no
		// partner attack is under way.
		do {
			yield return Timing.WaitForOneFrame;
			if (isPartnerAttackMob) Debug.LogError("State_GotoStartPos: isPartnerAttackMob");
		} while (isPartnerAttackMob);
		if (enablePlayRun) {
			if (currentPartnerAnimController != null) currentPartnerAnimController.Run(true);
			characterControllerBase.PlayRun();
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(MoveBattleBgLocalX(true)));
			if (currentPartnerAnimController != null) currentPartnerAnimController.Run(false);
			characterControllerBase.PlayIdle();
		}
		// 月月祝福
		if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON)) {
			// The trial ends once the current Unix time reaches the stored end time. If
			// FREE_MOON_MOON is not complete, tutorialMoonMoon is left unchanged.
			long currentTimeUnix = SeniaPlayerData.ToUnixTime(System.DateTime.UtcNow);
			if (currentTimeUnix >= SeniaPlayerData.instance.tutorialMoonMoonEndingTime) {
				tutorialMoonMoon = false;
				if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON2)) {
					Debug.Log("[月月祝福]試用時間結束");
					yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON2)));
				}
			} else {
				tutorialMoonMoon = true;
			}
		}
		EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMapBtn, SeniaPlayerData.instance.isClearPrologue);
		// The flag stops a second State_ShowNextPhaseMob from starting while one is already
		// running.
		if (isShowNextPhaseMob) { Debug.LogError("State_ShowNextPhaseMob 不可重複"); } else {
			isShowNextPhaseMob = true;
			Timing.RunCoroutine(State_ShowNextPhaseMob(true));
		}
	}

	public IEnumerator<float> MoveBattleBgLocalX(bool isTween, bool showJumpAreaEffect = false) {
		var backOffsetTr = sceneCameraBackOffset.transform;

		int visibleIndex = GetAreaPosIndex(currentAreaID);
		// Each area is 1440 units wide, so an area at index 2 gives a target x of 2880.
		Vector3 destPos = new Vector3(1440 * visibleIndex, 0, 0);

		if (isTween) {
			isMoveBattleBgLocalX = true;
			currentBG.EnableScroll(true, visibleIndex);
			const float TOTAL_TIME = 2f;
			float passedTime = 0;
			// 移動過程中途切換取消跳轉
			while (passedTime <= TOTAL_TIME && isMoveBattleBgLocalX) {
				passedTime += Time.deltaTime;
				backOffsetTr.localPosition +=
					new Vector3(720*Time.deltaTime, 0, 0);
				// The fade is sent once, 1.5 seconds in, because the flag is cleared as soon as it
				// fires.
				if (showJumpAreaEffect && passedTime >= 1.5f) {
					showJumpAreaEffect = false;
					EventManager.instance.SendEvent(EventManager.EventID.MenuUiFadeinoutBlack);
				}
				// Arriving early stops the scroll, snaps to the exact target and skips the final
				// snap.
				if (backOffsetTr.localPosition.x >= destPos.x) {
					currentBG.EnableScroll(false, 0);
					backOffsetTr.localPosition = destPos;
					yield break;
				} else yield return Timing.WaitForOneFrame;
			}
			currentBG.EnableScroll(false, 0);
		} else {
			EventManager.instance.SendEvent(EventManager.EventID.MenuUiFadeinoutBlack);
			// The jump happens half a second after the fade, presumably while the screen is dark.
			yield return Timing.WaitForSeconds(.5f);
			currentBG.RevertOffsetY();
		}
		backOffsetTr.localPosition = destPos;
	}

	public void OnBattleSkillBtnClicked(int btnIndex) {
		Timing.RunCoroutine(_OnBattleSkillBtnClicked(btnIndex));
	}

	public IEnumerator<float> _OnBattleSkillBtnClicked(int btnIndex) {
		while (isTapAttackMob) yield return Timing.WaitForOneFrame;
		OnBattleSkillStart(btnIndex);
	}

	private IEnumerator<float> WaitAnimEvent(BattleAnimEvent animEvent, float maxWaitTime) {
		// Remove succeeds only when the event has been received, and it also consumes it, so each
		// received event ends only one wait.
		while (!receivedAnimAtkEvent.Remove(animEvent)) {
			if (!isBattleScene) { Debug.LogError("WaitAnimEvent: BattleScene is destroy"); yield break; }
			maxWaitTime -= Time.deltaTime;
			// A timeout ends the wait just like a received event does, so callers go on in either
			// case.
			if (maxWaitTime <= 0) {
				Debug.LogError("WaitAnimEvent: maxWaitTime, animEvent=" + animEvent);
				yield break;
			}
			yield return Timing.WaitForOneFrame;
		}
	}
}
