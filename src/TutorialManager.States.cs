using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public partial class TutorialManager : MonoBehaviour 
{	
	// 튜토리얼 UI 표시 퀘스트 타입
	public enum TUTORIAL_STATE
	{
		ATTACK 				= 1001,
		PROGRESS 			= 2001,
		CHARACTER_LV_UP		= 3001,
		SKILL_BTN 			= 4001,
		BOSS_BATTLE 		= 5001,
		SKILL_BREAK 		= 6001,
		HOME_TOP_QUEST 		= 7001,
		GOD_REALM 			= 8001,
		WEAPON_LV_UP 		= 9001,
		RETURN_BATTLE 		= 10001,
		SUMMON_PARTNER 		= 11001,
		SKILL_RUNE 			= 12001,
		FREE_MOON_MOON 		= 13001,
		FREE_MOON_MOON2		= 13101,
		FREE_CHEST 			= 14001,
		RATING				= 15001,
		REALM				= 16001,
        LV20_SHOP_BUNDLE  	= 17001,
		LV40_SHOP_BUNDLE    = 18001,
		PLATINUM_TRIAL      = 19001,
		PLATINUM_TRIAL_RANK = 19101,
	};	
	
	// 튜토리얼 단계
	public enum TUTORIAL_STEP
	{
		NONE 				= 0,
		STEP_ATTACK_1		= 1001,
		STEP_ATTACK_2		= 1002,
		
		STEP_PROGRESS		= 2001,
		
		STEP_CHARACTER_LV_UP_1 = 3001,
		STEP_CHARACTER_LV_UP_2 = 3002,	
		
		STEP_SKILL_BTN_1 	= 4001,
		STEP_SKILL_BTN_2 	= 4002,
		
		STEP_BOSS_BATTLE_1	= 5001,
		STEP_BOSS_BATTLE_2	= 5002,
		
		STEP_SKILL_BREAK_1	= 6001,
		STEP_SKILL_BREAK_2	= 6002,

		STEP_HOME_TOP_QUEST_1 = 7001,
		STEP_HOME_TOP_QUEST_2 = 7002,
		STEP_HOME_TOP_QUEST_3 = 7003,
		STEP_HOME_TOP_QUEST_4 = 7004,
		STEP_HOME_TOP_QUEST_5 = 7005,
		STEP_HOME_TOP_QUEST_6 = 7006,
		STEP_HOME_TOP_QUEST_7 = 7007,
		
		STEP_GOD_REALM_1 			= 8001,
		STEP_GOD_REALM_2 			= 8002,
		STEP_GOD_REALM_3 			= 8003,
		STEP_GOD_REALM_4 			= 8004,
		
		STEP_WEAPON_LV_UP_1 		= 9001,
		STEP_WEAPON_LV_UP_2 		= 9002,
		STEP_WEAPON_LV_UP_3 		= 9003,
		STEP_WEAPON_LV_UP_4 		= 9004,
		STEP_WEAPON_LV_UP_5 		= 9005,
		STEP_WEAPON_LV_UP_6 		= 9006,
		
		STEP_RETURN_BATTLE 			= 10001,
		STEP_SUMMON_PARTNER_1 		= 11001,
		STEP_SUMMON_PARTNER_2 		= 11002,
		STEP_SUMMON_PARTNER_3 		= 11003,
		STEP_SUMMON_PARTNER_4 		= 11004,
		STEP_SUMMON_PARTNER_5 		= 11005,
		STEP_SUMMON_PARTNER_6 		= 11006,
		
		STEP_SKILL_RUNE_1 			= 12001,
		STEP_SKILL_RUNE_2 			= 12002,
		STEP_SKILL_RUNE_3 			= 12003,
		
		STEP_FREE_MOON_MOON_1 		= 13001,
		STEP_FREE_MOON_MOON_2 		= 13002,
		STEP_FREE_MOON_MOON_3 		= 13003,
		STEP_FREE_MOON_MOON_4 		= 13004,	
		STEP_FREE_MOON_MOON_5 		= 13101,	
		STEP_FREE_MOON_MOON_6   	= 13102,
		STEP_FREE_CHEST_1 			= 14001,
		STEP_FREE_CHEST_2 			= 14002,
		STEP_FREE_CHEST_3 			= 14003,	

		STEP_RATING 				= 15001,

		STEP_REALM 					= 16001,
		
		STEP_LV20_SHOP_BUNDLE = 17001,
		STEP_LV40_SHOP_BUNDLE = 18001,
		STEP_PLATINUM_TRIAL   = 19001,
		STEP_PLATINUM_TRIAL_RANK = 19101,
	}


	//===Tutorial Step
#if REPEAT
	IEnumerator<float> TutorialStateStep(TUTORIAL_STATE state)
	{
		Debug.Log("!! TutorialManager StartTutorial ==========="+state.ToString());

		// Skipping happens before any state is touched, so a skipped tutorial leaves tutorialStep
		// and the event registrations unchanged.
		if(SeniaDefineScriptableObject.instance.IgnoreTutorial) yield break;
		if(SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)==true)
			yield break;
		
		// Only one tutorial runs at a time. A request made while another is waiting or showing is
		// dropped, not queued.
		if(isWaitingPlayerCloseUI == true || currentTutorialUI != null)		yield break;
		if(tutorialTable == null)	
			tutorialTable = TableManager.instance.GetLoadedTable<TutorialTable>("tutorial");
		
		// Each TUTORIAL_STATE value equals the value of its first TUTORIAL_STEP, so this cast
		// starts the step sequence. For example, ATTACK 1001 becomes STEP_ATTACK_1, and
		// FREE_MOON_MOON2 13101 becomes STEP_FREE_MOON_MOON_5. A new state needs a step with the
		// same number.
		tutorialStep = (TUTORIAL_STEP)state;
		switch(state)
		{
			case TUTORIAL_STATE.LV40_SHOP_BUNDLE:
				yield return Timing.WaitForSeconds(1);
				// The steps wait one second, then wait until the player has closed any open
				// screens, so the guide is not drawn under a popup.
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
				break;
			case TUTORIAL_STATE.LV20_SHOP_BUNDLE:
				yield return Timing.WaitForSeconds(1);
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                break;
			case TUTORIAL_STATE.REALM:
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                break;
			// Nothing here yields. The rating popup stays open while UpdateStep starts, and its
			// confirm button sets the completion flag separately.
			case TUTORIAL_STATE.RATING:
				UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (ui)=>
				{
					ui.Setup(LocalizationManager.instance.GetString(L10N_TUTO_END_RATING, true), null, ()=>
					{
						UpdateTutoCompleteFlag();
					}, ()=>
					{
						UnityEngine.Debug.Log("OnClickBtnCancel: cancel");
					});	
				}, UIManager.TransferEffect.FADE, false);
                break;
			case TUTORIAL_STATE.FREE_CHEST:
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub, new object[]{});
				// This yields once after asking all sub-menus to close, so the close request is
				// sent before the steps begin.
				yield return Timing.WaitForSeconds(0);
				break;
			case TUTORIAL_STATE.FREE_MOON_MOON2:
				EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, new object[] { false, true });
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
			case TUTORIAL_STATE.FREE_MOON_MOON:
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
				break;
			case TUTORIAL_STATE.SKILL_RUNE:		
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
				// The flag is checked again because the tutorial may have been saved as done while
				// the player was closing screens.
				if(SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)==true)
					yield break;
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiLockCloseState, new object[] { true });
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
				break;
		
			case TUTORIAL_STATE.SUMMON_PARTNER:		
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
				// A player who already has a partner has nothing to be taught here. The tutorial
				// is saved as finished without being shown or logged.
				if(SeniaPlayerData.instance.CurrentPartnerID != 0)
				{
					SaveTutorial(state);
					yield break;
				}
				if(SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)==true)
					yield break;
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
			case TUTORIAL_STATE.RETURN_BATTLE:
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
			case TUTORIAL_STATE.WEAPON_LV_UP:
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
				if(SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)==true)
					yield break;
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
			case TUTORIAL_STATE.GOD_REALM:
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
			case TUTORIAL_STATE.HOME_TOP_QUEST:
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
			case TUTORIAL_STATE.SKILL_BREAK:							
				// These battle callbacks are registered before the UI opens, so events fired while
				// it loads are not missed.
				EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, new EventManager.EventCallBack(OnBattleMobAnimEvent));
                EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, new EventManager.EventCallBack(OnBattleSkillStart));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
                break;
			case TUTORIAL_STATE.BOSS_BATTLE:
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
                break;
			case TUTORIAL_STATE.SKILL_BTN:
				autoClearTime = 10;
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
				EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart,new EventManager.EventCallBack(OnBattleSkillStart));
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
			case TUTORIAL_STATE.CHARACTER_LV_UP:
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(true, UpdateTutoCompleteFlag)));
                break;
			case TUTORIAL_STATE.PROGRESS:
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
                break;
			case TUTORIAL_STATE.ATTACK:
				// False is sent before the guide opens and true after it finishes loading.
				// Listeners rely on this pair to know when the attack tutorial UI is ready.
				EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, new object[]{TUTORIAL_STATE.ATTACK, false});
				EventManager.instance.RegisterEvent(EventManager.EventID.BattleTapAttack, new EventManager.EventCallBack(OnBattleTapAttack));

				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, null)));
				EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, new object[]{TUTORIAL_STATE.ATTACK, true});
                break;	
			
			case TUTORIAL_STATE.PLATINUM_TRIAL:
				yield return Timing.WaitForSeconds(1);
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                break;
			case TUTORIAL_STATE.PLATINUM_TRIAL_RANK:
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartOpenTutorialUI(false, UpdateTutoCompleteFlag)));
                break;
		}
		
		// Per-run progress is reset here, after any waits, so values left by an earlier tutorial
		// cannot clear this one's steps early.
		count = 0;
		isClear = false;
		isTargetDead = false;
		TargetUIloadingComplete = false;

		ZalvanoAnalyticsManager.LogTutorial("begin", ((int)tutorialStep).ToString());
		// Begin is logged only once the UI is up. If this coroutine is stopped during UpdateStep,
		// the tutorial is neither saved nor logged as complete.
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(UpdateStep()));

		SaveTutorial(state);		
		ZalvanoAnalyticsManager.LogTutorial("complete", ((int)tutorialStep).ToString());
		// NONE marks that no tutorial is active once the state has been saved.
		tutorialStep = TUTORIAL_STEP.NONE;
    }
#endif
}
