/*
 * Runs the battle scene's sequence after a mob leaves the fight, and the retry screen shown when
 * the player dies. State_ShowMobDie stops attacks and waits for running attacks to end. For a mob
 * that did not flee, it hands out drops and checks whether the area's quest is complete. It then
 * either finishes the area by its category (saving progress and moving to the next area, the map
 * or the home top scene) or starts State_ShowNextPhaseMob to bring in the next mob. The coroutines
 * coordinate through shared flags such as canAttackMob, isShowMobDie, isShowNextPhaseMob and
 * isShowingQuestClear.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public partial class BattleScene : MonoBehaviour
{
    /// <summary>
    /// Coroutine run once per defeated or fleeing mob. Every non-Flee die type drops rewards and
    /// can complete the quest; Flee only waits, hides the HP bar and spawns the next mob. Most
    /// area-finishing paths clear isShowMobDie and save at the end; those ending in yield break do
    /// this themselves or skip it.
    /// </summary>
    private IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType)
    {
        // Attacks stay blocked until State_ShowNextPhaseMob sets this back to true as its last
        // step before re-enabling the group skill button.
        canAttackMob = false;
        // In a trial every mob that does not flee is a cleared wave: the clock pauses and the score is taken.
        if (RankingManager.instance.isActive && dieType != BattleMobDieType.Flee)
        {
            RankingManager.instance.CounterPause();
        }
        // Both buttons are hidden while the death sequence runs; State_ShowNextPhaseMob turns the
        // group skill button back on and the retire button only for boss categories.
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, false);
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, false);
        // Only a Killed death announces BattleMobDie; other non-Flee types still drop items but
        // send no such event.
        if(dieType == BattleMobDieType.Killed)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, true);
        }
        //等待技能出完完 10s防呆
        float waitTime = 10f;
        // Polls once per frame, subtracting each frame's deltaTime from a 10 second budget; at 60
        // fps that is about 600 frames. On timeout it logs and carries on rather than hanging the
        // sequence.
        while(isSkillAttackMob || isPartnerAttackMob)
        {
            waitTime -= Time.deltaTime;
            if(waitTime < 0f)
            {
                Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }
        //等待夥伴出完完 10s防呆
        waitTime = 10f;
        // A separate budget, so the two waits together can take up to 20 seconds before the
        // sequence moves on.
        while(isFairyAttackMob)
        {
            waitTime -= Time.deltaTime;
            if(waitTime < 0f)
            {
                Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }

        // The category read here drives the quest-clear switch below, so currentAreaID must be a
        // key of areaDicTable.
        AreaCategory category = areaDicTable[currentAreaID].category;
        // Stays (0, 0) for a fleeing mob, so neither reward tutorial below is started.
        Vector2 propInfo = new Vector2(0, 0);
        if (dieType != BattleMobDieType.Flee)
        {
            DropOutSp();
            // The returned x and y are only tested against zero below: a nonzero x starts the
            // summon-partner tutorial and a nonzero y the weapon level-up tutorial.
            propInfo = DropItemAndWeapon();
            // The ads chest can only drop in minion areas, and only while dropAdsChest is set.
            if (dropAdsChest && category == AreaCategory.minion)
            {
                DropAdsChest();
            }

            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter);
        }

        //回城動畫跑一下
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.MobDie, 15f)));

        // Each tutorial is awaited in turn, so the weapon tutorial starts only after the partner
        // tutorial finishes.
        if (propInfo.x != 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }

        //顯示 "獲得裝備 xxx武器" (可能為 "獲得裝備 特裝武器 xxx武器")
        if (propInfo.y != 0)
        {
            //推教學step9 "找到武器"
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }

        // Hidden here and shown again near the end of State_ShowNextPhaseMob.
        UpdateMobHpBar(false);


        bool isQuestComplete = false;
        if (dieType != BattleMobDieType.Flee)
        {
            // A fleeing mob never counts toward the quest, so isQuestComplete stays false and the
            // normal-progress branch runs.
            isQuestComplete = UpdateQuestCompleteState();
        }

        // Inside a realm or god realm the map bar always shows the current progress; otherwise it
        // is refreshed only while the boss jump is not yet available.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
        }
        else
        {
            if (!SeniaPlayerData.instance.CanJumpToBossArea)
            {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
            }
        }

        // canJump decides which branch runs. For example, a minion kill that completes the quest
        // while CanJumpToBossArea is true takes the normal path and just spawns another mob. The
        // same kill with the flag false ends the area.
        bool canJump = true;
        if (category == AreaCategory.realm_changearea || 
            category == AreaCategory.boss_towertop || 
            category == AreaCategory.boss_towertop || 
            RankingManager.instance.isActive)
        {
            // The tower top, realm change areas and ranking trials always end the area once the
            // quest is complete, whatever CanJumpToBossArea says.
            canJump = false;
        }
        else
        {
            canJump = SeniaPlayerData.instance.CanJumpToBossArea;
        }

        //地圖破關
        if (isQuestComplete && !canJump)
        {
            // Quest-clear path: log analytics, remove the mob, show the dialog, run pending
            // tutorials, then act by area category.
            Debug.Log("quest complete");
            //過關地區 紀錄
            ZalvanoAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());

            //過關地圖 紀錄
            if (category == AreaCategory.boss_home || category == AreaCategory.boss_op || category == AreaCategory.boss_towertop || category == AreaCategory.boss_bgm)
            {
                ZalvanoAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }

            // The mob is removed before waiting for SkillEnd so nothing else can hit it during
            // that wait.
            DestroyCurrentBattleMob();

            //動畫還沒收回
            if (dieType >= BattleMobDieType.Killed)
            {
                // The >= test relies on the enum's order: Killed and every value declared after it
                // wait for the attack animation to return.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            }
            // Drops any attack animation events recorded during this fight so they do not carry
            // into the next step.
            receivedAnimAtkEvent.Clear();

            bool isTowerTop = (category == AreaCategory.boss_op || category == AreaCategory.boss_towertop);
            if (isTowerTop)
            {
                // Camera objects tagged BattleCamera are collected only for the prologue boss and
                // tower top before their dialog is shown.
                listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera");
            }
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog(false, isTowerTop)));

            // Only one tutorial is handled per clear: PROGRESS first, GOD_REALM only once PROGRESS
            // is done, then FREE_MOON_MOON.
            if(TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS) == false)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
            }
            else if(TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM) == false)
            {
                if(currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID)
                {
                    // Advances both area IDs itself and exits early, skipping the category switch
                    // and the save after it.
                    SeniaPlayerData.instance.CurrentAreaID++;
                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    // Started without waiting; this coroutine ends right after.
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
                    isShowMobDie = false;
                    yield break;
                }
            }
            else if(TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON) == false)
            {
                if(currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID)
                {
                    // Started without waiting, and the category switch below still runs.
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
                }
            }

            switch (category)
            {
                case AreaCategory.minion:
                case AreaCategory.boss:
                    {
                        // When the next area ID is a tower top or a bgm boss, the player is sent
                        // back to map selection after saving. Otherwise the run moves on within
                        // the same map.
                        if (areaDicTable.ContainsKey(currentAreaID + 1) &&
                            (areaDicTable[currentAreaID + 1].category == AreaCategory.boss_towertop ||
                            areaDicTable[currentAreaID + 1].category == AreaCategory.boss_bgm)
                            )
                        {
                            //過巔峰地圖對話後回地圖選擇
                            SeniaPlayerData.SaveToPlayerPrefs();
                            // The early yield break skips the save after the switch, which is why
                            // player data is saved just above.
                            Timing.RunCoroutine(State_GotoNextAreaMap(true, false));
                            isShowMobDie = false;
                            yield break;
                        }
                        else
                        {
                            //存地圖背景
                            UpdateHometopSetting(currentAreaID);

                            // Unlike the branch above, this falls through to the shared
                            // isShowMobDie reset and save after the switch.
                            Timing.RunCoroutine(State_GotoNextAreaPos());
                            isShowMobDie = false;
                        }
                    }
                    break;
                case AreaCategory.boss_changearea:
                    {
                        // Records the map as cleared before State_GotoNextAreaMap is started with
                        // both flags true.
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);

                        //存地圖背景
                        UpdateHometopSetting(currentAreaID);

                        Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                        isShowMobDie = false;

                    }
                    break;
                case AreaCategory.boss_op:
                    {
                        // After the prologue has been cleared, this boss advances the area if a
                        // next one exists and returns home after a one second pause.
                        if(SeniaPlayerData.instance.isClearPrologue)
                        {
                            if (areaDicTable.ContainsKey(currentAreaID + 1))
                            {
                                SeniaPlayerData.instance.CurrentAreaID += 1;
                                SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                            }

                            yield return Timing.WaitForSeconds(1f);
                            
                            ChangeToHomeTopScene();
                        }
                        else
                        {
                            // First clear: the prologue flag and map clear are set before the
                            // movie plays.
                            SeniaPlayerData.instance.isClearPrologue = true;
                            SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);

                            //存地圖背景
                            UpdateHometopSetting(currentAreaID);

                            // The back button stays blocked from here until the movie's end
                            // callback unblocks it.
                            UIManager.instance.StopUseBackBtn = true;
                            // This coroutine does not wait for the movie. It continues to the
                            // shared reset and save at once, while the area advance and scene
                            // change happen in the callback.
                            UIManager.instance.OpenUI("UI/ui_movieplayer", (MoviePlayerUI ui) =>
                            {
                                ui.Setup(() =>
                                {
                                    Debug.Log("===OP END===");
                                    if (areaDicTable.ContainsKey(currentAreaID + 1))
                                    {
                                        SeniaPlayerData.instance.CurrentAreaID++;
                                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                                    }
                                    
                                    //OP結束跳轉
                                    ChangeToHomeTopScene();

                                    UIManager.instance.StopUseBackBtn = false;
                                });
                            });
                        }

                        
                    }
                    break;
                case AreaCategory.boss_home:
                    {

                        //非擊殺 不存紀錄
                        if(!RankingManager.instance.isActive)
                        {
                            SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);

                            //存地圖背景
                            UpdateHometopSetting(currentAreaID);
                        }
                        
                        if (areaDicTable.ContainsKey(currentAreaID + 1) && !RankingManager.instance.isActive)
                        {
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }

                        // The flag is raised before the quest-clear event is sent, and the loop
                        // below polls it; nothing in this method sets it back to false.
                        isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);


                        if (currentPartnerAnimController != null)
                        {
                            currentPartnerAnimController.Run();
                        }
                        characterControllerBase.PlayRun();
                        // Slides the hero and partner to local x 1440 over 2 seconds. The 4 second
                        // wait that follows covers the slide plus 2 more seconds before the
                        // partner moves out.
                        LeanTween.moveLocalX(offsetSenia, 1440, 2);
                        LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2);
                        yield return Timing.WaitForSeconds(4);

                        if (currentPartnerAnimController != null)
                        {
                            currentPartnerAnimController.Moveout();
                            // Clearing the reference keeps later checks in this coroutine from
                            // moving the same partner out twice.
                            currentPartnerAnimController = null;
                        }


                        while (isShowingQuestClear)
                        {
                            yield return Timing.WaitForOneFrame;
                        }

                        // A short pause after the clear screen closes before the home top scene is
                        // loaded.
                        yield return Timing.WaitForSeconds(0.2f);

                        ChangeToHomeTopScene();
                    }
                    break;
                case AreaCategory.debug:
                    {
                        Timing.RunCoroutine(State_DebugGotoNextAreaPos());
                        isShowMobDie = false;
                    }
                    break;
                case AreaCategory.boss_towertop:
                case AreaCategory.realm_changearea:
                    {
                        // isQuestComplete is always true inside this switch. Checks run in order:
                        // god realm, then realm, then tower top without a boss jump, then realm
                        // change fallback. A tower top clear with CanJumpToBossArea true and no
                        // realm selected matches none and only reaches the save after the switch.
                        if (isQuestComplete && SeniaPlayerData.instance.SelectGodRealmIdx != -1)    //目前為幻域挑戰
                        {
                            // The god realm run ends by restoring the area the player left from
                            // before its clear is saved.
                            SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                            SeniaPlayerData.instance.SaveClearGodRealm();
                            ZalvanoAnalyticsManager.LogGodRealm("clear", SeniaPlayerData.instance.SelectGodRealmIdx.ToString());

                            isShowingQuestClear = true;
                            yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                            EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                            // Only the realm change area plays the run-out; a tower top god realm
                            // goes straight to waiting on the clear screen.
                            if (category == AreaCategory.realm_changearea)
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
                        else if (isQuestComplete && SeniaPlayerData.instance.SelectRealmIdx != -1)   //目前為秘境
                        {
                            realmFinder.isChallenge = false;
                            // currentAreaID is set one below LastAreaID before
                            // State_GotoNextAreaMap is started. For example, LastAreaID 50 gives
                            // currentAreaID 49.
                            currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                            int thisRealmIdx = SeniaPlayerData.instance.SelectRealmIdx;
                            ZalvanoAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[thisRealmIdx].ToString());
                            // Both lists are indexed by realm, so the same index is removed from
                            // each to keep them aligned. For example, idx 1 on [a, b, c] leaves
                            // [a, c], and the times shrink the same way.
                            SeniaPlayerData.instance.ListRealmId.RemoveAt(thisRealmIdx);
                            SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(thisRealmIdx);
                            SeniaPlayerData.instance.SelectRealmIdx = -1;

                            // With progress at 100, it checks the area after LastAreaID
                            // (currentAreaID + 2, so 51 when LastAreaID is 50). Any of the five
                            // boss categories there re-enables the boss jump.
                            if (SeniaPlayerData.instance.LastAreaProgress == 100)
                            {
                                if (areaDicTable.ContainsKey(currentAreaID + 2))
                                {
                                    //補救 code
                                    if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_changearea)
                                    {
                                        SeniaPlayerData.instance.CanJumpToBossArea = true;
                                    }
                                    else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss)
                                    {
                                        SeniaPlayerData.instance.CanJumpToBossArea = true;
                                    }
                                    else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_home)
                                    {
                                        SeniaPlayerData.instance.CanJumpToBossArea = true;
                                    }
                                    else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_towertop)
                                    {
                                        SeniaPlayerData.instance.CanJumpToBossArea = true;
                                    }
                                    else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_bgm)
                                    {
                                        SeniaPlayerData.instance.CanJumpToBossArea = true;
                                    }
                                }
                            }
                            Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                        }
                        else if (category == AreaCategory.boss_towertop && isQuestComplete && SeniaPlayerData.instance.CanJumpToBossArea == false)
                        {
                            SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                            // The extra true argument is used only on this tower top ending, which
                            // also resets both area IDs to -1 and unlocks partner 713.
                            UpdateHometopSetting(currentAreaID, true);

                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                            SeniaPlayerData.instance.UnlockPartner(713);

                            // The loading UI coroutine is awaited, then a one second pause, before
                            // the scene changes.
                            yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));
                            yield return Timing.WaitForSeconds(1f);

                            ChangeToHomeTopScene();
                        }
                        else if (category == AreaCategory.realm_changearea && isQuestComplete)
                        {
                            //紀錄有問題
                            Debug.LogWarning("紀錄異常");

                            bool olderror = false;
                            // If LastAreaID names an existing area that is not itself a realm
                            // change area, play resumes from that area through the map. Otherwise
                            // every area and realm selection is reset to -1 and the clear sequence
                            // returns home.
                            if (areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID))
                            {
                                if (areaDicTable[SeniaPlayerData.instance.LastAreaID].category != AreaCategory.realm_changearea)
                                {
                                    currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                                    Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                                }
                                else
                                {
                                    olderror = true;
                                }
                            }
                            else
                            {
                                olderror = true;
                            }

                            if (olderror)
                            {
                                SeniaPlayerData.instance.CurrentAreaID = -1;
                                SeniaPlayerData.instance.LastAreaID = -1;
                                SeniaPlayerData.instance.SelectRealmIdx = -1;
                                SeniaPlayerData.instance.SelectGodRealmIdx = -1;

                                isShowingQuestClear = true;
                                yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                                EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                                if (category == AreaCategory.realm_changearea)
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
                        }


                    }
                    break;
                case AreaCategory.boss_bgm:
                    {
                        // Outside ranking trials, this boss saves the clear. It advances to the
                        // next area ID, or sets both IDs to -1 when there is none, and starts the
                        // run-out.
                        if (!RankingManager.instance.isActive)
                        {
                            SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);

                            //存地圖背景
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
                            // Moveout follows right after the tweens start, without the 4 second
                            // wait used in the other categories.
                            if (currentPartnerAnimController != null)
                            {
                                currentPartnerAnimController.Moveout();
                                currentPartnerAnimController = null;
                            }
                        }
                        

                        // Runs in ranking trials too: the clear screen always shows, then the home
                        // top scene loads.
                        isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                        while (isShowingQuestClear)
                        {
                            yield return Timing.WaitForOneFrame;
                        }

                        yield return Timing.WaitForSeconds(0.2f);

                        ChangeToHomeTopScene();
                    }
                    break;
                default:
                    // An unhandled category is only logged; the shared reset and save below still
                    // run.
                    Debug.LogWarning("areaCategory=" + category);
                    isShowMobDie = false;
                    break;
            }

            // Shared ending for the switch cases that did not exit early: re-allow death handling
            // and persist player data.
            isShowMobDie = false;
            SeniaPlayerData.SaveToPlayerPrefs();
        }
        //普通進度
        else
        {
            //關閉郵件連續過關
            if(category == AreaCategory.minion || category == AreaCategory.boss)
            {
                // In minion and boss areas any selected realm is dropped, and isPause takes the
                // result of the realm finder's kill-count check.
                SeniaPlayerData.instance.SelectRealmIdx = -1;

                //檢查是否達到幻域偵查任務數量
                isPause = realmFinder.CheckReachKillAmount();
            }

            DestroyCurrentBattleMob();

            //動畫還沒收回
            if (dieType >= BattleMobDieType.Killed)
            {
                // Same wait as on the quest-clear path, so the attack animation finishes before
                // the next mob loads.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            }
            receivedAnimAtkEvent.Clear();
            
            // Cleared before the next mob is spawned, so the next death can start this sequence
            // again.
            isShowMobDie = false;


            //_______出現下一階怪物_______
            if (isShowNextPhaseMob)
            {
                // isShowNextPhaseMob guards against running two spawn coroutines at once; a second
                // request is only logged.
                Debug.LogError("State_ShowNextPhaseMob 不可重複1");
            }
            else
            {
                //測試 教學進度轉移
                if(SeniaPlayerData.instance.SP >= 9 && TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP) == false)
                {
                    // SP of 9 or more starts the character level-up tutorial once, and it is
                    // awaited before the spawn.
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
                }

                // Checked again because the flag may have changed during the frames the tutorial
                // took.
                if (isShowNextPhaseMob)
                {
                    Debug.LogError("State_ShowNextPhaseMob 不可重複2");
                }
                else
                {
                    // The flag is set before the coroutine starts and cleared by
                    // State_ShowNextPhaseMob when its spawn finishes.
                    isShowNextPhaseMob = true;
                    Timing.RunCoroutine(State_ShowNextPhaseMob());
                }
            }
        }
    }
    
    /// <summary>
    /// Opens the retire screen and returns at once. The setup runs in the UI's open callback, not
    /// in this coroutine.
    /// </summary>
    public IEnumerator<float> State_ShowPlayerDieUI()
    {
        Debug.Log("State_ShowPlayerDieUI");
        canAttackMob = false;
        //重寵請求
        UIManager.instance.OpenUI("UI/ui_retire", (RetireUI comp) =>
        {
            // The ranking counter pauses when the screen has opened, so trial time does not run
            // while the player decides.
            RankingManager.instance.SetCounterPause();
            retireUI = comp.gameObject;

            EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, true);
            comp.textCost.text = comp.violetCost.ToString();
            // The cost button works only when the player holds at least violetCost; for example, 5
            // held against a cost of 10 leaves it disabled.
            comp.costBtn.interactable = !(SeniaPlayerData.instance.Violet < comp.violetCost);
        }, UIManager.TransferEffect.ANIMATION, true);
        yield break;
    }


    /// <summary>
    /// Spawns the next mob: restores the hero, refreshes the map bar, optionally shows a dialog,
    /// loads and reveals the mob, then re-arms attacks. isShowNextPhaseMob must already be true,
    /// since this clears it at the end.
    /// </summary>
    IEnumerator<float> State_ShowNextPhaseMob(bool showDialog = false)
    {
        Debug.Log("State_ShowNextPhaseMob");
        characterControllerBase.RevertHP(-1);
        // Reset for each new mob before any of its drops can be handed out.
        alreadyGetItemAndWeapon = false;

        // Away from the furthest area reached, the bar shows real progress. At it, the bar shows
        // full (1) once the boss jump is available.
        if (SeniaPlayerData.instance.LastAreaID != currentAreaID)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
        }
        else
        {
            if (SeniaPlayerData.instance.CanJumpToBossArea)
            {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, (float)1);
            }
            else
            {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
            }
        }

        if (showDialog)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog(true)));
        }

        // 如果在 OnlyShowBossButton 狀態，才需要顯示 JumpToBoss btn
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableJumpToBossBtn, SeniaPlayerData.instance.CanJumpToBossArea);

        // The mob is loaded first, its offset object is then activated, and the sequence waits for
        // the MobShow animation event with a 10 second argument.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_LoadMob()));
        currentBattleMobData.mob_offset.SetActive(true);
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.MobShow, 10f)));

        // Only the six boss categories get the retire button; minion, debug and realm change areas
        // keep it hidden.
        if( areaDicTable[currentAreaID].category == AreaCategory.boss 
            || areaDicTable[currentAreaID].category == AreaCategory.boss_changearea 
			|| areaDicTable[currentAreaID].category == AreaCategory.boss_op
            || areaDicTable[currentAreaID].category == AreaCategory.boss_home
            || areaDicTable[currentAreaID].category == AreaCategory.boss_towertop
            || areaDicTable[currentAreaID].category == AreaCategory.boss_bgm)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, true);
        }
        UpdateMobHpBar(true);
        // Clearing the spawn flag and skill flag before canAttackMob lets the next death start a
        // fresh sequence once attacks resume.
        isShowNextPhaseMob = false;
        isSkillAttackMob = false;
        canAttackMob = true;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, true);
    }
}
