/*
 * Runs the sequence after a battle mob dies or flees. It blocks further attacks and waits up to
 * ten seconds each for pending skill, partner and fairy attacks. Unless the mob fled, it drops
 * rewards, then it waits for the death animation and any tutorials the drops trigger. If the
 * area's quest is complete and the jump-to-next-map condition fails, a switch on the area category
 * saves progress and moves to the next position, the next map or the home-top scene. Otherwise it
 * starts State_ShowNextPhaseMob. Each exit path clears isShowMobDie, and the isShowNextPhaseMob
 * flag guards against starting the next phase twice.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using I2.Loc;
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class BattleScene : MonoBehaviour
{
    /// <summary>
    /// A Flee death skips drops, the quest update and the completion branch. An Original death also
    /// broadcasts BattleMobDie. Any die type whose integer value is not negative waits for the
    /// SkillEnd animation event before cleanup.
    /// </summary>
    private IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType)
    {
        // Blocks new hits for the whole death sequence and disables the retire-boss and
        // group-skill buttons while it runs.
        canAttackMob = false;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, false);
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, false);
        if (dieType == BattleMobDieType.Original)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, true);
        }
        // Seconds left before the wait gives up, reduced by each frame's delta. At 60 fps the loop
        // stops after about 600 frames and logs an error, so a stuck attack flag cannot hang the
        // sequence.
        float waitTime = 10;
        while (isSkillAttackMob || isPartnerAttackMob)
        {
            waitTime -= Time.deltaTime;
            if(waitTime < 0)
            {
                Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }

            yield return Timing.WaitForOneFrame;
        }
        // The budget is reset, so the fairy wait gets its own ten seconds. The two waits together
        // can take up to twenty seconds.
        waitTime = 10;
        while (isFairyAttackMob)
        {
            waitTime -= Time.deltaTime;
            if (waitTime < 0)
            {
                Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }

            yield return Timing.WaitForOneFrame;
        }

        // This category is read once. It decides the ads chest drop, whether the quest-complete
        // branch can run, and which case of the switch handles it.
        var areaCategory = areaDicTable[currentAreaID].category;

        // This stays at zero when the mob flees, so neither drop tutorial below is started.
        Vector2 v2 = new Vector2(0, 0);
        if (dieType != BattleMobDieType.Flee)
        {
            DropOutSp();
            // The two components are used only as nonzero flags: x starts the summon-partner
            // tutorial and y starts the weapon-level-up tutorial.
            v2 = DropItemAndWeapon();
            // The ads chest drops only in minion areas, and only when dropAdsChest is set.
            if (dropAdsChest && areaCategory == AreaCategory.minion)
            {
                DropAdsChest();
            }
            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter);
        }

        // Waits for the MobDie animation event, passing 15 as the second argument, before any
        // tutorial or UI update.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.MobDie, 15)));

        if (v2.x != 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }

        if (v2.y != 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }

        UpdateMobHpBar(false);

        // Stays false for a Flee, so a fleeing mob never reaches the quest-complete branch.
        bool isComplete = false;
        if (dieType != BattleMobDieType.Flee)
        {
            isComplete = UpdateQuestCompleteState();
        }
        // When a realm or god realm is selected, the map UI always refreshes. Otherwise it
        // refreshes only when CanJumpToBossArea is false.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
        }
        else
        {
            if(SeniaPlayerData.instance.CanJumpToBossArea == false)
            {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
            }
            
        }

        // True only when the category is neither realm_changearea nor boss_towertop, no ranking is
        // active, and CanJumpToBossArea is set. For example, a completed minion area with
        // CanJumpToBossArea false makes this false, so the completion branch runs. With the flag
        // true, the same area falls through to the next-phase path instead.
        var isGotoNextMap = areaCategory != AreaCategory.realm_changearea && areaCategory != AreaCategory.boss_towertop
                            && areaCategory != AreaCategory.boss_towertop && RankingManager.instance.isActive == false && SeniaPlayerData.instance.CanJumpToBossArea;
        if (isComplete && !isGotoNextMap)
        {
            Debug.Log("quest complete");

            // The area is logged on every completion. The map is logged only for the four boss
            // categories listed below.
            SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
            if (areaCategory == AreaCategory.boss_home || areaCategory == AreaCategory.boss_op 
                                                      || areaCategory == AreaCategory.boss_towertop || areaCategory == AreaCategory.boss_bgm)
            {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }

            DestroyCurrentBattleMob();

            // Negative die-type values skip the SkillEnd wait.
            if ((int)dieType >= 0)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10)));
            }
            // Clears the collected attack events so they do not carry into the next fight.
            receivedAnimAtkEvent.Clear();
            
            // Only boss_op and boss_towertop pass true to the dialog, and the battle cameras are
            // collected before the dialog starts.
            bool isOpturun = areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop;
            if (isOpturun)
            {
                listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera");
            }
            
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog(false, isOpturun)));

            // The tutorials are chained: GOD_REALM is considered only after PROGRESS is complete,
            // and FREE_MOON_MOON only after GOD_REALM is complete.
            if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS) == false)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
            }
            else
            {
                if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM) == false)
                {
                    if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID)
                    {
                        // In the god-realm tutorial area, the saved area advances by one and the
                        // tutorial starts without being awaited. The coroutine ends here, skipping
                        // the switch and the save at the end.
                        SeniaPlayerData.instance.CurrentAreaID++;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
                        
                        isShowMobDie = false;
                        
                        yield break;
                    }
                }
                else
                {
                    if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON) == false)
                    {
                        if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID)
                        {
                            Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
                            //不return，等下一個戰鬥開始tutorial step 2補進來判斷
                        }
                    }
                }
            }

            // Each case either starts a transition coroutine without waiting for it, or waits
            // itself and then changes to the home-top scene.
            switch (areaCategory)
            {
                case AreaCategory.minion:
                case AreaCategory.boss:
                    // Looks one area ahead. If the next area is a tower-top or bgm boss, it saves
                    // and changes map instead of moving within the current map. It returns early,
                    // after saving, so the final save is skipped.
                    if (areaDicTable.ContainsKey(currentAreaID + 1))
                    {
                        var nextAreaCategory = areaDicTable[currentAreaID + 1].category;
                        if (nextAreaCategory == AreaCategory.boss_towertop || nextAreaCategory == AreaCategory.boss_bgm)
                        {
                            SeniaPlayerData.SaveToPlayerPrefs(true);
                            Timing.RunCoroutine(State_GotoNextAreaMap(true));
                            isShowMobDie = false;
                            yield break;
                        }
                    }
                    // Any other next area, or no next area, moves on to the next position in the
                    // same map.
                    UpdateHometopSetting(currentAreaID);
                    Timing.RunCoroutine(State_GotoNextAreaPos());
                    isShowMobDie = false;
                    break;
                case AreaCategory.boss_changearea:
                    // Records the map as cleared, then starts the map change with both flags true.
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting(currentAreaID);
                    Timing.RunCoroutine(State_GotoNextAreaMap(true,true));
                    isShowMobDie = false;
                    break;
                case AreaCategory.boss_op:
                    // After the prologue is cleared, this advances the area if a next one exists,
                    // waits one second and returns to the home-top scene. On the first clear, it
                    // marks the prologue, saves the clear, blocks the back button and plays a
                    // movie. The movie's callback restores the back button and starts the map
                    // change, while this coroutine carries on to the final save without waiting
                    // for it.
                    if (SeniaPlayerData.instance.isClearPrologue)
                    {
                        if (areaDicTable.ContainsKey(currentAreaID + 1))
                        {
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }
                        yield return Timing.WaitForSeconds(1);
                        ChangeToHomeTopScene();
                    }
                    else
                    {
                        SeniaPlayerData.instance.isClearPrologue = true;
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID);
                        UIManager.instance.StopUseBackBtn = true;
                        UIManager.instance.OpenUI<MoviePlayerUI>("UI/ui_movieplayer", _ =>
                        {
                            _.OnInit(
                            ( ()=> 
                            {
                                
                                UIManager.instance.StopUseBackBtn = false;
                                Timing.RunCoroutine(State_GotoNextAreaMap(true));
                            }));
                        }, UIManager.TransferEffect.NONE, false);
                    }
                    
                    break;
                case AreaCategory.boss_home:
                    // While ranking is active, no clear is saved and the area does not advance,
                    // but the quest-clear presentation below still plays.
                    if (RankingManager.instance.isActive == false)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID);
                    }
                    if (areaDicTable.ContainsKey(currentAreaID + 1) && RankingManager.instance.isActive == false)
                    {
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    }

                    // This flag is polled below with no timeout, so something outside this method
                    // must clear it for the scene change to happen.
                    isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                    if (currentPartnerAnimController != null)
                    {
                        currentPartnerAnimController.Run();
                    }
                    characterControllerBase.PlayRun();
                    // Both the character and partner offsets tween to the same local x over two
                    // seconds, and the four-second wait covers the tween.
                    LeanTween.moveLocalX(offsetSenia, 1440, 2);
                    LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2);
                    yield return Timing.WaitForSeconds(4);

                    if (currentPartnerAnimController != null)
                    {
                        currentPartnerAnimController.Moveout();
                        // Dropping the reference after Moveout makes later null checks skip the
                        // partner.
                        currentPartnerAnimController = null;
                    }

                    while (isShowingQuestClear)
                    {
                        yield return Timing.WaitForOneFrame;
                    }
                    yield return Timing.WaitForSeconds(0.2f);
                    ChangeToHomeTopScene();
                    break;
                case AreaCategory.boss_towertop:
                case AreaCategory.realm_changearea:
                    // Tower-top and realm areas share three branches: a completed god realm, a
                    // completed realm, and everything else.
                    if (isComplete && SeniaPlayerData.instance.SelectGodRealmIdx != -1)
                    {
                        // Restores CurrentAreaID from LastAreaID before saving the god-realm
                        // clear.
                        SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                        SeniaPlayerData.instance.SaveClearGodRealm();
                        SeniaAnalyticsManager.LogGodRealm("clear", SeniaPlayerData.instance.SelectGodRealmIdx.ToString());
                        
                        isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                        // Only realm_changearea plays the run-out animation; tower-top goes
                        // straight to waiting on the quest-clear flag.
                        if (areaCategory == AreaCategory.realm_changearea)
                        {
                            if (currentPartnerAnimController != null)
                            {
                                currentPartnerAnimController.Run();
                            }
                            characterControllerBase.PlayRun();
                            LeanTween.moveLocalX(offsetSenia, 1440, 2);
                            LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2);
                            yield return Timing.WaitForSeconds(4);

                            if (currentPartnerAnimController != null)
                            {
                                currentPartnerAnimController.Moveout();
                                currentPartnerAnimController = null;
                            }
                        }

                        while (isShowingQuestClear)
                        {
                            yield return Timing.WaitForOneFrame;
                        }
                        yield return Timing.WaitForSeconds(0.2f);
                        ChangeToHomeTopScene();
                    }
                    else if (isComplete && SeniaPlayerData.instance.SelectRealmIdx != -1)
                    {
                        realmFinder.isChallenge = false;
                        // Set one below LastAreaID, so the checks two ahead look at the area after
                        // LastAreaID. For example, LastAreaID 50 gives 49, and the check reads
                        // area 51.
                        currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                        var selectIdx = SeniaPlayerData.instance.SelectRealmIdx;
                        
                        SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[selectIdx].ToString());
                        // The realm ID list and remaining-time list are removed at the same index
                        // to keep them aligned, and then the selection is reset.
                        SeniaPlayerData.instance.ListRealmId.RemoveAt(selectIdx);
                        SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(selectIdx);
                        SeniaPlayerData.instance.SelectRealmIdx = -1;

                        // Only when LastAreaProgress is exactly 100 and the area two ahead is one
                        // of the five boss categories is CanJumpToBossArea set. Any other category
                        // leaves the flag unchanged.
                        if(SeniaPlayerData.instance.LastAreaProgress == 100 && areaDicTable.ContainsKey(currentAreaID + 2)) 
                        {
                            if(areaDicTable[currentAreaID + 2].category == AreaCategory.boss_changearea)
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if(areaDicTable[currentAreaID + 2].category == AreaCategory.boss)
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if(areaDicTable[currentAreaID + 2].category == AreaCategory.boss_home)//變身等關卡
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if(areaDicTable[currentAreaID + 2].category == AreaCategory.boss_towertop)
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_bgm)
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                        }

                        // Started without waiting; the coroutine then falls through to the final
                        // save.
                        Timing.RunCoroutine(State_GotoNextAreaMap(true,true));
                    }
                    else 
                    {
                        if (areaCategory == AreaCategory.boss_towertop && isComplete) //最後一關跳出大地圖, 塔頂-> 回主畫面
                        {
                            // If CanJumpToBossArea is already true, this branch does nothing and
                            // the final save still runs.
                            if(SeniaPlayerData.instance.CanJumpToBossArea == false)
                            {
                                SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                                UpdateHometopSetting(currentAreaID,true);
                                // After the clear is saved, both area IDs are reset to -1.
                                SeniaPlayerData.instance.CurrentAreaID = -1;
                                SeniaPlayerData.instance.LastAreaID = -1;
                                SeniaPlayerData.instance.UnlockPartner(713);
                                // Waits for the loading UI coroutine to finish, then for one more
                                // second, before changing scene.
                                yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));
                                yield return Timing.WaitForSeconds(1);
                                ChangeToHomeTopScene();
                            }
                        }
                        else if (areaCategory == AreaCategory.realm_changearea && isComplete) //破王任務,跳出大地圖
                        {

                            Debug.LogWarning("紀錄異常");

                            // Set when LastAreaID is missing from the table or is itself a
                            // realm_changearea. It resets area IDs and selections, then plays the
                            // quest-clear exit.
                            bool isErrorData = false;
                            //有上一個破王任務，並且 最後的任務不是破王任務
                            if (areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID))
                            {
                                if(areaDicTable[SeniaPlayerData.instance.LastAreaID].category != AreaCategory.realm_changearea)
                                {
                                    //儲存當前進度
                                    currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                                    Timing.RunCoroutine(State_GotoNextAreaMap(true,true));
                                }
                                else
                                {
                                    isErrorData = true;
                                }
                            }
                            else
                            {
                                isErrorData = true;
                            }

                            //清除打王任務
                            if (isErrorData)
                            {
                                SeniaPlayerData.instance.CurrentAreaID = -1;
                                SeniaPlayerData.instance.LastAreaID = -1;
                                SeniaPlayerData.instance.SelectRealmIdx = -1;
                                SeniaPlayerData.instance.SelectGodRealmIdx = -1;
                                isShowingQuestClear = true;
                                yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                                EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                                if (currentPartnerAnimController != null)
                                {
                                    currentPartnerAnimController.Run();
                                }
                                characterControllerBase.PlayRun();
                                LeanTween.moveLocalX(offsetSenia, 1440, 2);
                                LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2);
                                yield return Timing.WaitForSeconds(4);

                                if (currentPartnerAnimController != null)
                                {
                                    currentPartnerAnimController.Moveout();
                                    currentPartnerAnimController = null;
                                }

                                while (isShowingQuestClear)
                                {
                                    yield return Timing.WaitForOneFrame;
                                }
                                yield return Timing.WaitForSeconds(0.2f);
                                ChangeToHomeTopScene();
                            }

                        }
                    }
                    break;
                case AreaCategory.boss_bgm:
                    // Outside ranking, this saves the clear and then advances the area. When there
                    // is no next area, it resets both IDs to -1 instead.
                    if (RankingManager.instance.isActive == false)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID);
                        if (areaDicTable.ContainsKey(currentAreaID + 1))
                        {
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }
                        else
                        {
                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                        }

                        if (currentPartnerAnimController != null)
                        {
                            currentPartnerAnimController.Run();
                        }
                        characterControllerBase.PlayRun();
                        LeanTween.moveLocalX(offsetSenia, 1440, 2);
                        LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2);

                        if (currentPartnerAnimController != null)
                        {
                            currentPartnerAnimController.Moveout();
                            currentPartnerAnimController = null;
                        }
                    }

                    // The quest-clear pause and the wait on its flag run whether or not ranking is
                    // active.
                    isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);
                    while (isShowingQuestClear)
                    {
                        yield return Timing.WaitForOneFrame;
                    }
                    yield return Timing.WaitForSeconds(0.2f);
                    ChangeToHomeTopScene();
                    break;
                // Debug areas use a separate position coroutine.
                case AreaCategory.debug:
                    Timing.RunCoroutine(State_DebugGotoNextAreaPos());
                    isShowMobDie = false;
                    break;
                default:
                    // Unknown categories are logged and still reach the final save.
                    Debug.LogWarning("areaCategory=" + areaCategory);
                    isShowMobDie = false;

                    break;
            }
            // Reached by every case that does not return early, so the completion branch ends with
            // the flag cleared and player data saved.
            isShowMobDie = false;
            SeniaPlayerData.SaveToPlayerPrefs(true);
            yield break;
        }

        // Compares by enum order, so every category whose value is at or below boss clears the
        // realm selection and sets isPause from the kill-amount check.
        if (areaCategory <= AreaCategory.boss)
        {
            SeniaPlayerData.instance.SelectRealmIdx = -1;
            isPause = realmFinder.CheckReachKillAmount();
        }

        // Not-complete path: the mob is removed here before the next phase is set up.
        DestroyCurrentBattleMob();

        if ((int)dieType >= 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10)));
        }
        receivedAnimAtkEvent.Clear();
        // Cleared before the next phase starts, so a new death can enter this coroutine again.
        isShowMobDie = false;
        if (isShowNextPhaseMob)
        {
            Debug.LogError("State_ShowNextPhaseMob 不可重複1");
        }
        else
        {
            // The character-level-up tutorial is awaited only when SP is at least 9 and the
            // tutorial is not complete.
            if (SeniaPlayerData.instance.SP >= 9 && TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP) == false)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
            }

            // Checked again because the flag may have been set while the tutorial was awaited.
            if (isShowNextPhaseMob)
            {
                Debug.LogError("State_ShowNextPhaseMob 不可重複2");
            }
            else
            {
                // Set before starting the coroutine so that any later check sees the next phase as
                // already running.
                isShowNextPhaseMob = true;
                Timing.RunCoroutine(State_ShowNextPhaseMob());
            }
        }

    }
}
