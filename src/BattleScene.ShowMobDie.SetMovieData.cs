/*
	This class is run in Scene Battle.
*/

using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BattleScene : MonoBehaviour {

	/// <summary>
	/// Coroutine that runs when the current mob leaves the battle, by death or by fleeing. It first
	/// blocks new attacks on the mob and disables the retire and group-skill buttons. It then
	/// waits, with a time limit, for skill, partner and fairy attacks to finish, and applies drops
	/// unless the mob fled. After the death animation and any drop tutorials, it checks whether
	/// this kill finished the area's quest. If so, and no boss jump is pending, the area category
	/// picks the next step: next position, next map, prologue movie, ending, quest clear or the
	/// home top scene. Otherwise it removes the mob and starts the next phase mob, with
	/// isShowMobDie cleared on every normal exit.
	/// </summary>
	IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType) {

		canAttackMob = false;
		EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, false);
		EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, false);

		// Only Attack deaths send BattleMobDie; Flee and any other die type skip this event.
		if(dieType == BattleMobDieType.Attack) {
			EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, true);
		}

		// 若LongSkill或Partner還沒做完攻擊 要先等待
		float waitSkillTime = 10f;
		// Each wait loop has a budget of 10 seconds of frame time. On timeout it logs an error and
		// carries on, so a flag that is never cleared cannot stall the sequence. At 60 fps that is
		// about 600 frames.
		while(isSkillAttackMob || isPartnerAttackMob) {
			waitSkillTime -= Time.deltaTime;
			if(waitSkillTime < 0f) { 
				Debug.LogError("State_ShowMobDie: isSkillAttackMob");
				break;
			}
			yield return Timing.WaitForOneFrame;
		}

		// 若Fairy還沒做完攻擊 要先等待
		waitSkillTime = 10f;
		// The budget is reset before this loop, so the two waits together can take up to 20
		// seconds.
		while (isFairyAttackMob) {
			waitSkillTime -= Time.deltaTime;
			if (waitSkillTime < 0f) {
				Debug.LogError("State_ShowMobDie: isFairyAttackMob");
				break;
			}
			yield return Timing.WaitForOneFrame;
		}


		/* 取得area資訊 */
		AreaCategory areaCategory = areaDicTable[currentAreaID].category;

		// The components act as flags for the tutorials below: a nonzero x shows SUMMON_PARTNER
		// and a nonzero y shows WEAPON_LV_UP. On Flee it stays (0,0), so neither tutorial shows.
		Vector2 dropResult = new Vector2(0, 0);

		if(dieType != BattleMobDieType.Flee) {

			// 戰鬥模式 判斷結果為死亡時才掉落sp和物品
			DropOutSp(false);

			dropResult = DropItemAndWeapon();

			// The ads chest drops only in minion areas, and only when dropAdsChest is set.
			if (dropAdsChest && areaCategory == AreaCategory.minion){
				DropAdsChest();
			}
			EventManager.instance.SendEvent(EventManager.EventID.RealmCounter);

		}

		// 播放怪物爆開動畫
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.MobDie, 15f)));

		if(dropResult.x != 0) {
			// 顯示技能掉落教學
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
		}

		if(dropResult.y != 0) {
			// 顯示武器等級吸收石掉落教學
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
		}

		/* 擊殺怪物或逃跑成功 */
		UpdateMobHpBar(false);

		// This stays false on Flee, so a fled mob never enters the quest-complete branch and
		// always goes to the next phase mob.
		bool isLastQuestAreaMob = false;
		if (dieType != BattleMobDieType.Flee) {
			isLastQuestAreaMob = UpdateQuestCompleteState();
		}

		// Inside a realm or god realm the map UI is always refreshed. Elsewhere it is refreshed
		// only when no boss jump is pending.
		if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1) {
			EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
		}
		else {
			if (!SeniaPlayerData.instance.CanJumpToBossArea) {
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
			}
		}

		// This is true only outside realm_changearea and boss_towertop, with ranking inactive and
		// CanJumpToBossArea set. When true, a finished quest still takes the next-mob path at the
		// bottom instead of an area transition.
		bool isBossJump = areaCategory != AreaCategory.realm_changearea &&
						areaCategory != AreaCategory.boss_towertop &&
						areaCategory != AreaCategory.boss_towertop &&
						!RankingManager.instance.isActive &&
						SeniaPlayerData.instance.CanJumpToBossArea;

		if (isLastQuestAreaMob && !isBossJump) {
			// 任務完成
			Debug.Log("quest complete");
			// Every quest completion logs the area. The four boss categories also log the map.
			SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
			if (areaCategory == AreaCategory.boss_home || areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop || areaCategory == AreaCategory.boss_bgm)
				SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());

			// 減去目前場景中正在顯示的怪物數量
			DestroyCurrentBattleMob();

			// 等待消滅怪物動畫
			if(dieType >= 0) {
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
			}

			// 清除AnimEvent queue
			receivedAnimAtkEvent.Clear();

			// 全螢幕攻擊時將isBossAttack設為true
			bool isBossAttack = areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop;
			// Battle cameras are collected into listBattleCamera only for boss_op and
			// boss_towertop, before the dialog runs with isBossAttack.
			if(isBossAttack) {
				listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera"); // 收集所有需要震動的camera
			}

			// 顯示對話
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog(false, isBossAttack)));

			// 顯示任務完成教學
			if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)) {
				// Tutorials are checked in order. GOD_REALM is considered only after PROGRESS is
				// done, and FREE_MOON_MOON only after both are done, so at most one applies per
				// kill.
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
			}
			else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM)) {
				// On the realm tutorial area, the saved area advances by one and LastAreaID is set
				// to match. The GOD_REALM tutorial then starts without waiting, and the coroutine
				// leaves early, skipping the category switch and the final SaveToPlayerPrefs.
				if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID) { //如果第一次進入真核 
					SeniaPlayerData.instance.CurrentAreaID++;
					SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
					Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
					isShowMobDie = false;
					yield break;
				}
			}
			//明月神社
			else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON)) {
				if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID) {
					// This tutorial is not awaited, so the switch below runs at once.
					Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
				}
			}

			Debug.Log("!$! 13432434324234 ---------" + areaCategory);

			switch (areaCategory) {
				case AreaCategory.minion:
				case AreaCategory.boss:
					// Example: if currentAreaID is 20 and area 21 is boss_bgm, the data is saved,
					// State_GotoNextAreaMap(true, false) starts and the coroutine leaves early. If
					// area 21 is missing or of another category, the code moves to the next
					// position in the same map.
					if (areaDicTable.ContainsKey(currentAreaID + 1)){ //如果下一關的話看下一關是否是boss關，如果是，要等 等面板的時間才能做store
						AreaCategory nextCategory = areaDicTable[currentAreaID + 1].category;
						if(nextCategory == AreaCategory.boss_towertop || nextCategory == AreaCategory.boss_bgm){
							SeniaPlayerData.SaveToPlayerPrefs(true);
							Timing.RunCoroutine(State_GotoNextAreaMap(true,false));
							isShowMobDie = false;
							yield break;
						}
					}
					
					UpdateHometopSetting(currentAreaID, false); // refresh HOMETOP存檔，避免退出遊戲後重開會minion數量不對
					Timing.RunCoroutine(State_GotoNextAreaPos());
					isShowMobDie = false;
					break;

				case AreaCategory.boss_changearea:
					// The map clear is recorded before the transition to the next map, which runs
					// with both flags true.
					SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
					UpdateHometopSetting(currentAreaID, false); // refresh HOMETOP存檔，避免退出遊戲後重開會minion數量不對
					Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
					isShowMobDie = false;
					break;

				case AreaCategory.boss_op:
					// After the prologue is already cleared, the saved area advances if a next
					// area exists, then the game returns home after a one-second pause. On the
					// first clear, the prologue is marked cleared, the map is saved and the back
					// button is blocked. The prologue movie then plays, and its bound action
					// returns to the home top scene.
					if(SeniaPlayerData.instance.isClearPrologue) {  // 第二次打opboss表示是轉系之後繼續遊玩主線的boss
						if (areaDicTable.ContainsKey(currentAreaID + 1)) {
							SeniaPlayerData.instance.CurrentAreaID += 1;
							SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
						}
						
						// 等待分享獎勵教學結束
						yield return Timing.WaitForSeconds(1f);
						ChangeToHomeTopScene();
					} else {
						SeniaPlayerData.instance.isClearPrologue = true;
						SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
						UpdateHometopSetting(currentAreaID, false); // refresh HOMETOP存檔，避免退出遊戲後重開會minion數量不對
						UIManager.instance.StopUseBackBtn = true;
						// The movie is not awaited, so the switch breaks and the final save runs
						// while the movie is still playing.
						UIManager.instance.OpenUI<MoviePlayerUI>("UI/ui_movieplayer",(moviePlayer) => { // play Movie 
							moviePlayer.SetMovieData(SeniaDefineScriptableObject.instance.Movie_Prologue, SeniaDefineScriptableObject.instance.Movie_Prologue_Time); 
							moviePlayer.BindGotoNextAreaAction(() => {
								ChangeToHomeTopScene();
							});
						},UIManager.TransferEffect.NONE, false);
						
					}
					break;

				case AreaCategory.boss_home:
					ChangeToHomeTopScene();
					break;

				case AreaCategory.boss_towertop: 
				case AreaCategory.realm_changearea:
					// The branches are tried in order: god realm selected goes home; realm
					// selected clears that realm; boss_towertop without a boss jump plays the
					// ending; realm_changearea either resumes play or shows quest clear.
					if (isLastQuestAreaMob && SeniaPlayerData.instance.SelectGodRealmIdx != -1) {
						Debug.Log("!! 1111111111111111111============");
						ChangeToHomeTopScene();
					} else if (isLastQuestAreaMob && SeniaPlayerData.instance.SelectRealmIdx != -1) { //ONLY FOR zireal
						Debug.Log("!! 22222222222222222============");
						realmFinder.isChallenge = false;
						// Example: if LastAreaID is 30, currentAreaID becomes 29, so the
						// currentAreaID + 2 checks below look at area 31.
						currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;

						// The analytics call reads the realm id before RemoveAt. Both lists drop
						// the same index so they stay aligned, and SelectRealmIdx is then reset to
						// -1.
						int zirealIndex = SeniaPlayerData.instance.SelectRealmIdx;
						SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[zirealIndex].ToString() );
						SeniaPlayerData.instance.ListRealmId.RemoveAt(zirealIndex);
						SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(zirealIndex);
						SeniaPlayerData.instance.SelectRealmIdx = -1;

						// CanJumpToBossArea is set only when LastAreaProgress is exactly 100 and
						// the area two past currentAreaID has one of the five boss categories.
						if (SeniaPlayerData.instance.LastAreaProgress == 100 && areaDicTable.ContainsKey(currentAreaID + 2)) {
							if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_changearea) {
								SeniaPlayerData.instance.CanJumpToBossArea = true;
							}
							else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss) {
								SeniaPlayerData.instance.CanJumpToBossArea = true;
							}
							else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_home) {
								SeniaPlayerData.instance.CanJumpToBossArea = true;
							}
							else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_towertop) {
								SeniaPlayerData.instance.CanJumpToBossArea = true;
							}
							else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_bgm) {
								SeniaPlayerData.instance.CanJumpToBossArea = true;
							}
						}

						Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
					}
					else if (areaCategory == AreaCategory.boss_towertop && isLastQuestAreaMob && !SeniaPlayerData.instance.CanJumpToBossArea)
					{
						Debug.Log("!! 3333333============");
						// The ending resets both saved area ids to -1 and unlocks partner LEE. It
						// then waits for the ending CG loading UI and a one-second pause before
						// going home.
						SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
						UpdateHometopSetting(currentAreaID, true); // refresh HOMETOP存檔，避免退出遊戲後重開會minion數量不對
						SeniaPlayerData.instance.CurrentAreaID = -1;
						SeniaPlayerData.instance.LastAreaID = -1;

						// 解鎖麗依
						SeniaPlayerData.instance.UnlockPartner(PARTNER_ID.LEE);

						// 顯示結局CG
						yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));

						// 等待分享獎勵教學結束
						yield return Timing.WaitForSeconds(1f);
						ChangeToHomeTopScene();
					}
					else if (areaCategory == AreaCategory.realm_changearea && isLastQuestAreaMob)
					{

						
						Debug.Log("!! 444444============");

						Debug.LogWarning("紀錄異常");

						// 一開始被操作關後搬回章節重開遊戲不會call到 BattleScene.State_GotoNextAreaMap 故設false
						bool showQuestClearNow = false;
						// If LastAreaID names an existing area that is not realm_changearea, play
						// resumes there through the next-map transition. If that area is missing
						// or is itself realm_changearea, quest clear is shown and the game goes
						// home.
						if (areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID))
						{
							if (areaDicTable[SeniaPlayerData.instance.LastAreaID].category != AreaCategory.realm_changearea)
							{
								currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
								Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
							}
							else
							{
								showQuestClearNow = true;
							}
						}
						else
						{
							showQuestClearNow = true;
						}

						// 回到章節最開始，並從最後紀錄關開始遊玩
						if (showQuestClearNow)
						{
							SeniaPlayerData.instance.CurrentAreaID = -1;
							SeniaPlayerData.instance.LastAreaID = -1;
							SeniaPlayerData.instance.SelectRealmIdx = -1;
							SeniaPlayerData.instance.SelectGodRealmIdx = -1;
							
							// This flag is set here, and the loop below waits for something else
							// to clear it. That wait has no timeout.
							isShowingQuestClear = true;
							yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
							EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

							if (currentPartnerAnimController != null) {
								currentPartnerAnimController.Run(true);
							}
							characterControllerBase.PlayRun();
							// Both characters run 1440 units to the right over 2 seconds, and the
							// 4-second wait that follows covers the tween.
							LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
							LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);
							yield return Timing.WaitForSeconds(4f);
							if (currentPartnerAnimController != null) {
								currentPartnerAnimController.Moveout(true);
								currentPartnerAnimController = null;
							}

							while (isShowingQuestClear)
							{
								yield return Timing.WaitForOneFrame;
							}

							// 等待分享獎勵教學結束
							yield return Timing.WaitForSeconds(0.2f);
							ChangeToHomeTopScene();
						}

					}
					break;

				case AreaCategory.boss_bgm:
					// These steps run only when ranking is inactive: save the clear, advance to
					// the next area or reset to -1 when this is the last area, and run the
					// characters off. Quest clear is shown in both cases.
					if(!RankingManager.instance.isActive) {
						SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
						UpdateHometopSetting(currentAreaID, false);

						// 設定下一關存檔
						if(areaDicTable.ContainsKey(currentAreaID + 1)) {
							SeniaPlayerData.instance.CurrentAreaID += 1;
							SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
						} else {
							SeniaPlayerData.instance.CurrentAreaID = -1;
							SeniaPlayerData.instance.LastAreaID = -1;
						}

						// 顯示等待的鈴菜動畫
						if(currentPartnerAnimController != null) {
							currentPartnerAnimController.Run(true);
						}
						characterControllerBase.PlayRun();
						LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
						LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);
						// Moveout is called right after Run starts, without waiting for the tween,
						// and the controller reference is then dropped.
						if(currentPartnerAnimController != null) {
							currentPartnerAnimController.Moveout(true);
							currentPartnerAnimController = null;
						}
					}
					
					isShowingQuestClear = true;
					yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
					EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);
					while (isShowingQuestClear) {
						yield return Timing.WaitForOneFrame;
					}

					// 等待分享獎勵教學結束
					yield return Timing.WaitForSeconds(0.2f);
					ChangeToHomeTopScene();
					break;

				case AreaCategory.debug:
					// Debug areas advance through their own next-position coroutine.
					Timing.RunCoroutine(State_DebugGotoNextAreaPos());
					isShowMobDie = false;
					break;

				default:
					// An unexpected category is only logged; no transition starts.
					Debug.LogWarning("areaCategory=" + areaCategory);
					isShowMobDie = false;
					break;
			}
			// Every case reaches this point except the early yield breaks, so the final save
			// follows any saved-area changes made in the switch.
			isShowMobDie = false;
			SeniaPlayerData.SaveToPlayerPrefs(true);
		}else{

			// This compares enum order, so it covers every category whose value is not above boss.
			// isPause comes from the realm kill-count check.
			if(areaCategory <= AreaCategory.boss)
			{
				SeniaPlayerData.instance.SelectRealmIdx = -1;
				isPause = realmFinder.CheckReachKillAmount();
			}

			// 減去目前場景中正在顯示的怪物數量
			DestroyCurrentBattleMob();

			// 等待消滅怪物動畫
			if(dieType >= 0) {
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
			}

			// 清除AnimEvent queue
			receivedAnimAtkEvent.Clear();

			isShowMobDie = false;

			// 顯示下一隻同章節的怪物
			if(isShowNextPhaseMob) {
				// isShowNextPhaseMob is set before State_ShowNextPhaseMob starts, and checking it
				// prevents a second start. When SP is at least 9 and CHARACTER_LV_UP is not done,
				// that tutorial runs first. The flag is checked again afterwards because it may
				// change during the wait.
				Debug.LogError("State_ShowNextPhaseMob 不可重複1");
			} else if(SeniaPlayerData.instance.SP >= 9 && TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP) == false) {
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
				if(isShowNextPhaseMob) {
					Debug.LogError("State_ShowNextPhaseMob 不可重複2");
				} else {
					isShowNextPhaseMob = true;
					Timing.RunCoroutine(State_ShowNextPhaseMob(false));
				}
			} else {
				isShowNextPhaseMob = true;
				Timing.RunCoroutine(State_ShowNextPhaseMob(false));
			}

		}
	}
}
