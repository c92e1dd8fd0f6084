using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using SeniaGameConfig;

public partial class BattleScene : MonoBehaviour
{

	private IEnumerator<float> State_GotoPrevAreaPos(bool isOPMode = false)
	{
		UpdateMobHpBar(false);
		currentAreaID--;

		if(SeniaPlayerData.instance.SelectRealmIdx != -1){
			EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
		}
		else if(!SeniaPlayerData.instance.CanJumpToBossArea){
			EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
		}

		currentAreaID--;

		yield return Timing.WaitUntilDone( Timing.RunCoroutine(MoveBattleBgLocalX(false,true)));

		DestroyCurrentBattleMob();

		UpdateCharacterHpBar(false);
		Debug.Log("State_GotoPrevAreaPos: currentAreaID=" + currentAreaID);
		// State_GotoNextAreaPos increments currentAreaID once before moving, so after the two
		// decrements above the net change is one area back.
		Timing.RunCoroutine(State_GotoNextAreaPos());

		if(null != retireUI)
		{
			UIManager.instance.CloseUI( retireUI, null ,  UIManager.TransferEffect.FADE);

			EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
			retireUI = null;
		}
		yield break;
	}


	private IEnumerator<float> State_DebugGotoNextAreaPos()
	{
		Debug.Log("State_DebugGotoNextAreaPos");
		canAttackMob = false;
		currentAreaID = 0;
		if (!areaDicTable.ContainsKey(currentAreaID))
		{
			Debug.LogError("Can't find debug area in table");
			yield break;
		}
		SeniaPlayerData.instance.CurrentAreaID = currentAreaID;

		while (isPartnerAttackMob)
		{
			Debug.LogError("State_DebugGotoNextAreaPos: isPartnerAttackMob");
			yield return Timing.WaitForOneFrame;
		}

		if (isShowNextPhaseMob)
		{
			Debug.LogError("State_ShowNextPhaseMob 不可重複");
			yield break;
		}
		isShowNextPhaseMob = true;

		Timing.RunCoroutine(State_ShowNextPhaseMob(true));
		yield break;
	}

	private IEnumerator<float> State_GotoNextAreaPos()
	{
		canAttackMob = false;

		currentAreaID++;
		Debug.Log("State_GotoNextArea: currentAreaID=" + currentAreaID);

		// In ranking mode the saved last area and its progress are left untouched.
		if(!RankingManager.instance.isActive){
			SeniaPlayerData.instance.LastAreaID = currentAreaID;
			SeniaPlayerData.instance.LastAreaProgress = 0;
		}

		// LastAreaID is already saved before this check, so it can hold an id that has no entry in
		// the table.
		if (!areaDicTable.ContainsKey(currentAreaID))
		{
			Debug.LogWarning("ALL level END");
			yield break;
		}
		SeniaPlayerData.instance.CurrentAreaID = currentAreaID;
		GetQuestCompleteList();

		while (isPartnerAttackMob)
		{
			Debug.LogError("State_GotoNextAreaPos: isPartnerAttackMob");
			yield return Timing.WaitForOneFrame;
		}

		if( currentPartnerAnimController != null )
		{
			currentPartnerAnimController.Run( true );
		}

		characterControllerBase.PlayRun();

		yield return Timing.WaitUntilDone( Timing.RunCoroutine(MoveBattleBgLocalX(true,false)));

		if( currentPartnerAnimController != null )
		{
			currentPartnerAnimController.Run( false );
		}

		characterControllerBase.PlayIdle();

		// Only one phase-mob setup may run at a time. State_ShowNextPhaseMob clears this flag
		// itself.
		if (isShowNextPhaseMob)
		{
            Debug.LogError("State_ShowNextPhaseMob 不可重複");
			yield break;
		}

        isShowNextPhaseMob = true;
        Timing.RunCoroutine(State_ShowNextPhaseMob(true));
		yield break;
	}
	
	private IEnumerator<float> State_GotoNextAreaMap(bool moveoutAnimation, bool needPlaySpineQuestClear)
	{
		UpdateCharacterHpBar(true);
		currentAreaID++;
		if(SeniaPlayerData.instance.SelectRealmIdx == -1 &&
            SeniaPlayerData.instance.SelectGodRealmIdx == -1){
			SeniaPlayerData.instance.LastAreaID = currentAreaID;
		}

		

		Debug.Log("State_GotoNextAreaMap: currentAreaID=" + currentAreaID);
		// Past the last area in the table, the player data resets the current area and the local
		// id follows it, so the map starts over instead of stopping.
		if (!areaDicTable.ContainsKey(currentAreaID))
		{
			Debug.LogWarning("ALL level END");
			SeniaPlayerData.instance.ResetCurrentAreaID();
			currentAreaID = SeniaPlayerData.instance.CurrentAreaID;
		}

        fairyAnimController.HideFairy();

		SeniaPlayerData.instance.CurrentAreaID = currentAreaID;

		if (needPlaySpineQuestClear)
		{
			// Only other code clears this flag. The loop before Setup waits for it, so Setup runs
			// only after the quest-clear display ends.
			isShowingQuestClear = true;
			
			yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
			EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);
		}

		if( moveoutAnimation )
		{
			if( currentPartnerAnimController != null )
			{
				currentPartnerAnimController.Run( true );
			}

			characterControllerBase.PlayRun();

			LeanTween.moveLocalX( offsetSenia , 1440f , 2f );
			LeanTween.moveLocalX( partnerOffset.gameObject , 1440f , 2f );
			// The tweens take 2 seconds. Waiting 4 seconds keeps the characters off screen for
			// another 2 seconds before the partner is removed.
			yield return Timing.WaitForSeconds(4f);

			if( currentPartnerAnimController != null )
			{
				currentPartnerAnimController.Moveout( true );
				// Cleared so that later Run and Moveout calls skip the departed partner.
				currentPartnerAnimController = null;
			}
			characterControllerBase.PlayIdle();
		}
		else
		{
			if( currentPartnerAnimController != null )
			{
				currentPartnerAnimController.Moveout( true );
				currentPartnerAnimController = null;
			}
		}

		while (isShowingQuestClear)
		{
			yield return Timing.WaitForOneFrame;
		}

		Setup(currentAreaID);
		TipManager.instance.CheckAdsRewardTime();
		yield break;
	}

	private IEnumerator<float> State_ShowDialog(bool beforeOrAfterDialog, bool isOPMode = false)
	{
        if (SeniaDefineScriptableObject.instance.DialogIgnoreMode)
        {
            Debug.LogWarning("Ignore Dialog.");
            yield break;
        }

		string dialogCategory = string.Empty;
		if (beforeOrAfterDialog)
		{
			dialogCategory = areaDicTable[currentAreaID].dialog_category_before;
		}
		else
		{
			dialogCategory = areaDicTable[currentAreaID].dialog_category_after;
		}

        // 主線未讀就播故事.
		if (dialogCategory == "0" || SeniaPlayerData.instance.ListReadedStoryID.Contains(dialogCategory))
		{
			yield break;
		}

		Debug.LogFormat( "State_ShowDialog: beforeOrAfterDialog={0}, currentAreaID={1}" , beforeOrAfterDialog , currentAreaID );

        // The story waits until no UI is open and no tutorial is running, so it never overlaps
        // them.
        while (UIManager.instance.UiDataList.Count != 0 || TutorialManager.instance.IsDoingTutorial())
        {
            yield return Timing.WaitForOneFrame;
        }

        yield return Timing.WaitForSeconds(1f);

		EventManager.instance.SendEvent( EventManager.EventID.MenuUiEnableEventTouchUI );
		isShowEventTouch = true;
		// This coroutine never clears isShowEventTouch. It waits for the event touch UI to reset
		// it after the player taps.
		while( isShowEventTouch )
		{
			yield return Timing.WaitForOneFrame;
		}

		bool isShowDialog = true;
		// The dialog's finish callback is the only place that ends the wait below.
		ResourceManager.instance.LoadGameObject<DialogManager2>( "Dialog/DialogManager2" ,  ( comp ) => {
            comp.StartDialog(dialogCategory, (dialogID) =>
            {
                isShowDialog = false;
            },isOPMode);
        });

		while (isShowDialog)
		{
			yield return Timing.WaitForOneFrame;
		}
		yield break;
	}

	private IEnumerator<float> State_GotoWarpSkillPos()
	{
		characterControllerBase.PlayRun();

		LeanTween.moveLocalX( offsetSenia , 1440f , 2f );
		yield return Timing.WaitForSeconds(4f);

		characterControllerBase.PlayIdle();
		yield break;
	}

	public IEnumerator<float> State_GotoRealmScenePos()
	{
		EventManager.instance.SendEvent(EventManager.EventID.OnEnableRealmBtn, false);

		if(areaDicTable.ContainsKey(realmFinder.selectRealmAreaId)){

			// The mob being shown is left only once it is shown, and is not attacked while left.
			while (isShowNextPhaseMob)
			{
				yield return Timing.WaitForOneFrame;
			}
			canAttackMob = false;
			UpdateMobHpBar(false);

			UpdateCharacterHpBar(true);

			fairyAnimController.HideFairy();

			SeniaPlayerData.instance.CurrentAreaID = realmFinder.selectRealmAreaId;
			SeniaPlayerData.instance.SelectRealmIdx = realmFinder.selectIdx;
			ZalvanoAnalyticsManager.LogRealm("enter", SeniaPlayerData.instance.ListRealmId[realmFinder.selectIdx].ToString());

			if(SeniaPlayerData.instance.CanJumpToBossArea){
				// With the boss jump available, progress is saved as complete. Otherwise the
				// fraction becomes a truncated percent, for example 0.456 becomes 45.
				SeniaPlayerData.instance.LastAreaProgress = 100;
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableJumpToBossBtn, false);
			}
			else{
				SeniaPlayerData.instance.LastAreaProgress = (int)(GetQuestCompleteProgress() * 100);
			}
			// The realm choice and progress are saved before the move-out animation, so they are
			// kept even if the scene is left during it.
			SeniaPlayerData.SaveToPlayerPrefs(false);

            DestroyCurrentBattleMob();

			if( currentPartnerAnimController != null )
            {
                currentPartnerAnimController.Run( true );
            }

            characterControllerBase.PlayRun();

            LeanTween.moveLocalX( offsetSenia , 1440f , 2f );
            LeanTween.moveLocalX( partnerOffset.gameObject , 1440f , 2f );
            yield return Timing.WaitForSeconds(4f);

            // Cleared only after the 4-second move-out, so battle logic stays paused while the
            // characters leave.
            isPause = false;

			if( currentPartnerAnimController != null )
            {
                currentPartnerAnimController.Moveout( true );
                currentPartnerAnimController = null;
            }

            characterControllerBase.PlayIdle();

            Setup(realmFinder.selectRealmAreaId);
		}else{
			Debug.LogError("Can't find Select Realm ID :"+realmFinder.selectRealmAreaId);
		}
		yield break;
	}

#if WARP_SKILL
	public IEnumerator<float> State_WarpSkillAttack( int skillBtnIndex )
	{
		SkillData skillData = userUltraSkillDatasDic[ skillBtnIndex ];

		yield return Timing.WaitForSeconds( 0.7f );

		characterControllerBase.FireWarpSkill( skillBtnIndex , skillData.spineAnimDataIndex );
		SeniaTools.VibratePhone( 1 , 200 , 5 );

		float dropValue = skillData.speed;
        var proc = SeniaTools.GetItemDropProc(SeniaPlayerData.instance.GetDropItemList(), dropValue);
		
        // For example, with a define value of 0.5, a proc of 2 and a dropPerRate of 0.1, the
        // background moves at 1 + 0.5 × 2 + 0.1 = 2.1 times normal speed.
        float speedUp = 1f + SeniaDefineScriptableObject.instance.MingLiQYMoveBGSpeedUp * proc + dropPerRate;

		UpdateMobHpBar(true);

		yield return Timing.WaitUntilDone( Timing.RunCoroutine( MoveBattleBgLocalX( true , true ,speedUp ) ) );
		
		UpdateMobHpBar(false);

		yield return Timing.WaitForSeconds( 1.5f );

		yield return Timing.WaitForSeconds( 0.6f );

		// The list records the order in which skills dropped. The menu uses the resulting position
		// as the slot.
		SeniaPlayerData.instance.DropWarpSkillList.Add( skillBtnIndex );

		foreach( KeyValuePair < WarpSkillDropTable.Rare, int> test in skillBtnDropCount)
		{
			Debug.Log( test.Key.ToString() + "= " + test.Value );
		}

		// The skill button is marked unavailable after its warp has played.
		userUltraSkillStatusDic[ skillBtnIndex ] = false;

		// IndexOf returns the first occurrence, so if the same button index was added before, this
		// is its earlier slot, not the one just added.
		int locationIndex = SeniaPlayerData.instance.DropWarpSkillList.IndexOf( skillBtnIndex  );

		EventManager.instance.SendEvent( EventManager.EventID.MenuUiSetDropedWarpSkill, skillBtnIndex, skillData.rare ,locationIndex );
		yield return Timing.WaitForOneFrame;
	}
#endif

#if REPEAT
	public IEnumerator<float> State_ShowNextPhaseMob(bool canAttackMob)
	{
		// These coroutines are started side by side and not awaited, so the dialog, fairy, effects
		// and mobs run at the same time.
		MovementEffects.Timing.RunCoroutine(State_ShowDialog(true));
		MovementEffects.Timing.RunCoroutine(State_CreateFairy(true));
		MovementEffects.Timing.RunCoroutine(State_CreateBgEffect());
		MovementEffects.Timing.RunCoroutine(State_CreateBattleMob(canAttackMob));
		MovementEffects.Timing.RunCoroutine(State_CreateSpecialMob(true));
		MovementEffects.Timing.RunCoroutine(State_CreateBoss());

		yield return Timing.WaitForOneFrame;
		// The guard is cleared one frame after the launches, so a second call within that frame is
		// rejected by the isShowNextPhaseMob checks in the callers.
		isShowNextPhaseMob = false;
		yield break;
	}
#endif
}
