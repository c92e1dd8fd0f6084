/*
 * Runs one tutorial as a MEC coroutine. It first drops the request if tutorials are turned off
 * globally, if the state is already in the player's saved completion list, or if another tutorial
 * is waiting or on screen. It then sets tutorialStep and runs the setup for that state:
 * registering battle listeners, waiting for the player to close UI, opening the tutorial UI or
 * moving to the next step. Finally it clears the per-run flags, waits for UpdateStep, saves
 * completion and logs "begin" and "complete" analytics around that wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using MovementEffects;

public partial class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Yields MEC float waits, so it is driven by Timing.RunCoroutine, the same way it runs its own
	/// helper coroutines.
	/// </summary>
	public IEnumerator<float> StartTutorial(TUTORIAL_STATE state)
	{
		Debug.Log("!! TutorialManager StartTutorial ==========="+ state);

		//Tutorial을 끄는 Flag : Release 시 또는 Global Flag로 OFF
		if(SeniaDefineScriptableObject.instance.IgnoreTutorial) yield break;
		//이미 튜토리얼 완료?
		if(SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)) yield break;
		// Only one tutorial runs at a time; a request made while another is waiting or open is
		// dropped, not queued.
		if(isWaitingPlayerCloseUI || currentTutorialUI != null) yield break;

		// The tutorial table is loaded on the first call and reused after that.
		if(this.tutorialTable == null)
			this.tutorialTable = TableManager.instance.GetLoadedTable<TutorialTable>("tutorial");

		// The cast assumes TUTORIAL_STATE and TUTORIAL_STEP share numeric values; the step is set
		// before the switch, so it is already current while the per-state coroutines run.
		tutorialStep = (TUTORIAL_STEP)state;
		switch(state)
		{
		case TUTORIAL_STATE.ATTACK:
			// ATTACK sends TutorialEvent with false before its UI opens and with true once that UI
			// coroutine finishes.
			EventManager.instance.SendEvent( EventManager.EventID.TutorialEvent, TUTORIAL_STATE.ATTACK, false );	// 튜토리얼 상태를 전달
			EventManager.instance.RegisterEvent(EventManager.EventID.BattleTapAttack, OnBattleTapAttack);			// 전투중 터치시 연출 리스너 등록
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI()));

			EventManager.instance.SendEvent( EventManager.EventID.TutorialEvent, TUTORIAL_STATE.ATTACK, true );	// 튜토리얼 상태를 전달
			break;

		case TUTORIAL_STATE.PROGRESS:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI()));
			break;

		case TUTORIAL_STATE.CHARACTER_LV_UP:
			// The tutorial UI opens only after the player has closed the UI the battle opened.
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));	//전투 연출이 UI Open을하므로 딜레이를 줌
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI( true, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.SKILL_BTN:
			// Only this case sets autoClearTime, and this method never resets it.
			autoClearTime = 10f;
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
			EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI( true, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.BOSS_BATTLE:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI()));
			break;

		case TUTORIAL_STATE.SKILL_BREAK:
			EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, OnBattleMobAnimEvent);
			EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI()));
			break;

		case TUTORIAL_STATE.HOME_TOP_QUEST:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.GOD_REALM:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.WEAPON_LV_UP:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
			// The completion flag is checked again after the wait, because it may have been saved
			// while the player was still in other UI.
			if(SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)) yield break;	//WeaponLvUp_Go에서 돌아오는 경우, 튜토리얼 완료처리 되므로 재시작 방지
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.SKILL_RUNE:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
			if(SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)) yield break;
			EventManager.instance.SendEvent(EventManager.EventID.MenuUiLockCloseState, true);      //이 후 UI 잠금.
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.SUMMON_PARTNER:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
			// With a partner already set, the tutorial is saved as done and the coroutine exits;
			// UpdateStep and the begin/complete logs are skipped.
			if(SeniaPlayerData.instance.CurrentPartnerID != 0)      //Wok로 튜토리얼 진입 되었는대 파트너 셋팅이 되어있을땐 CloseUI에서 호출 되지 않기 때문에 웨폰 튜토리알도 비완료 상태가 된다.
            {
				//파트너 튜토를 클리어
				SaveTutorial(state);
				yield break ;   //이 조건문은 #case TUTORIAL_STATE.SUMMON_PARTNER 와 같이 사용해야한다
            }

			//혹시 모르니 이전 조건에 맞찌 않았다면 넘김.
			if ( SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state) )
			{
				yield break ;
			}

			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.RETURN_BATTLE:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.FREE_MOON_MOON:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI()));
			break;

		case TUTORIAL_STATE.FREE_MOON_MOON2:
			EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, false, true);
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.FREE_CHEST:
			// FREE_CHEST and the two shop bundle states open no tutorial UI here; they only
			// advance the step through GoNextTutoStep.
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep()));		// OPEN 버튼 강조(튜토리얼 페이지 자적)
			break;

		case TUTORIAL_STATE.RATING:
			// The rating popup is opened without waiting, so the switch finishes at once and
			// UpdateStep starts while the popup is still up.
			UIManager.instance.OpenUI<CommonInfoUI> ( "UI/ui_commonInfo" , ( ui ) => {

				ui.Setup ( LocalizationManager.instance.GetString( L10N_TUTO_END_RATING ) , null, () => {
					//튜토리얼 완료 시 별점을 요청하는 팝업을 띄운 후에 
					//사용자가 확인을 누르면 특정 URL의 창으로 이동시킨다 

					Debug.Log ( "OnClickBtnConfirm : confirm" ) ;

					string url = "" ; 

					// Replaces "{0}" in AndroidRatingURI with the application identifier to build
					// the store address opened on confirm.
					url = AndroidRatingURI.Replace ( "{0}" , Application.identifier ) ; 
						
					if ( !string.IsNullOrEmpty ( url ) )
					{
						Application.OpenURL ( url ) ;	

					} else {
						
						Debug.LogWarning ( "Unable to open URL, invalid OS" ) ;

					}


				} , () => {

					Debug.Log ( "OnClickBtnCancel: cancel" ) ;

				}) ; 

			}, UIManager.TransferEffect.FADE , false ) ; 
			break;

		case TUTORIAL_STATE.REALM:
			// REALM and both PLATINUM states pass false as the first argument, where the other UI
			// cases pass true.
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.LV20_SHOP_BUNDLE:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep()));		// 9개 아이템 강조(튜토리얼 페이지 자적)
			break;

		case TUTORIAL_STATE.LV40_SHOP_BUNDLE:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(GoNextTutoStep()));		// 7개 아이템 강조(튜토리얼 페이지 자적)
			break;

		case TUTORIAL_STATE.PLATINUM_TRIAL:
			// Waits one second before starting to wait for the player to close their UI.
			yield return Timing.WaitForSeconds(1f);
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
			break;

		case TUTORIAL_STATE.PLATINUM_TRIAL_RANK:
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
			break;
		}

		// Clears the per-run counters and flags right before UpdateStep, so values left by an
		// earlier tutorial do not carry over.
		count = 0;
		isClear = false;
		isTargetDead = false;
		TargetUIloadingComplete = false;

		// DDNA 연결
		SeniaAnalyticsManager.LogTutorial("begin", ((int)tutorialStep).ToString());

		// Completion is saved only after UpdateStep finishes; any early exit above, other than the
		// partner case, saves nothing.
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(UpdateStep()));

		//튜토리알 완료 처리
		SaveTutorial(state);

		// DDNA 연결
		SeniaAnalyticsManager.LogTutorial("complete", ((int)tutorialStep).ToString());

		// Setting the step back to NONE marks that no tutorial step is active.
		tutorialStep = TUTORIAL_STEP.NONE;
	}
}
