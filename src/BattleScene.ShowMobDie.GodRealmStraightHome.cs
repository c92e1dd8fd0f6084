/*
 * Runs the sequence that follows a battle mob's death or flight. It stops further attacks and
 * waits a bounded time for skill, partner and fairy attacks still in flight. Unless the mob fled,
 * it drops rewards and waits for the death animation. If the area's quest is complete and no boss
 * jump is pending, it shows the clear dialog and branches on the area category: it moves on to the
 * next position or map, replays a movie, or returns to the home-top scene, saving player prefs.
 * Otherwise it destroys the mob, saves, and starts State_ShowNextPhaseMob. Each path that reaches
 * an exit clears isShowMobDie, and isShowingQuestClear is polled until other code resets it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Senia;
using MovementEffects;

public partial class BattleScene : MonoBehaviour
{ 
    /// <summary>
    /// dieType steers the whole sequence: Kill also raises BattleMobDie, and Flee skips drops, the
    /// realm counter and the quest update. Because of that, a flee always ends in the
    /// quest-not-complete branch.
    /// </summary>
    IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType)
    {
        // Cleared first because the steps below yield frames, and the dying mob must not take new
        // hits while they run.
        canAttackMob = false;

        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, false);
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, false);

        if (dieType == BattleMobDieType.Kill)
        { 
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, true);
        }

        // Safety timeout in seconds, reduced by Time.deltaTime each frame. At 60 fps that is about
        // 600 frames. When it runs out, the error is logged and the sequence carries on, so a flag
        // that never clears cannot stall the death handling.
        float countTime = 10;

        while (isSkillAttackMob || isPartnerAttackMob)
        {
            countTime -= Time.deltaTime;
            if (countTime < 0)
            {
                Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }

        // Reset so the fairy wait gets its own 10 seconds; in the worst case both waits add up to
        // about 20 seconds.
        countTime = 10;

        while (isFairyAttackMob)
        {
            countTime -= Time.deltaTime;
            if (countTime < 0)
            {
                Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }

        // Read once here; every branch below decides on this category, even if currentAreaID
        // changes later.
        AreaCategory areaCategory = areaDicTable[currentAreaID].category;
        // Stays (0,0) on Flee. Otherwise x and y come from DropItemAndWeapon, and a nonzero
        // component later triggers the partner or weapon tutorial.
        Vector2 weaponOrPartnerDropId = new Vector2(0, 0);
        if (dieType != BattleMobDieType.Flee)
        {
            DropOutSp();
            weaponOrPartnerDropId = DropItemAndWeapon();

            // The ads chest is offered only in minion areas, and only when dropAdsChest is set.
            if (dropAdsChest && areaCategory == AreaCategory.minion)
            {
                DropAdsChest();
            }

            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter);
        }

        // Drops are spawned before this wait, so they appear while the MobDie animation event is
        // awaited.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.MobDie, 15f)));


        // Awaited one after the other, partner tutorial first, so the two tutorials never overlap.
        if (weaponOrPartnerDropId.x != 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }

        if (weaponOrPartnerDropId.y != 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }

        UpdateMobHpBar(false);

        bool isQuestComplete = false;
        // Only a kill can complete the quest; a flee leaves isQuestComplete false.
        if (dieType != BattleMobDieType.Flee)
            isQuestComplete = UpdateQuestCompleteState();
        // Inside a realm or god realm the map UI always gets the new progress. In normal areas it
        // is refreshed only while no boss jump is available.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1) //是領域
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
        else if (!SeniaPlayerData.instance.CanJumpToBossArea)
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());

        // True when a boss jump is available outside ranking mode and the area is neither
        // realm_changearea nor boss_towertop. In that case even a completed quest takes the
        // not-complete branch below.
        bool isWarpingToLastArea = (areaCategory != AreaCategory.realm_changearea
                                    && areaCategory != AreaCategory.boss_towertop
                                    && areaCategory != AreaCategory.boss_towertop
                                    && !RankingManager.instance.isActive
                                    && SeniaPlayerData.instance.CanJumpToBossArea);

        if (isQuestComplete && !isWarpingToLastArea)          //quest complete
        {
            Debug.Log("quest complete");
            SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
            // Every completed area logs LogArea; the boss categories also log LogMap.
            if (areaCategory == AreaCategory.boss_home || areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop || areaCategory == AreaCategory.boss_bgm)
            {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }

            DestroyCurrentBattleMob();

            // Waits for the SkillEnd event only when dieType's underlying value is non-negative.
            if (dieType >= 0)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            }

            // Attack animation events buffered during this fight are dropped before the dialog and
            // the transitions.
            receivedAnimAtkEvent.Clear();

            //如果isQuestComplete，顯示QuestSuccess
            bool useBattleCameraTag = areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop;
            // Only boss_op and boss_towertop collect the BattleCamera-tagged objects, and they
            // pass true to State_ShowDialog.
            if (useBattleCameraTag)
                listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera");

            yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog(false, useBattleCameraTag)));

            // With PROGRESS done but GOD_REALM not done, clearing the tutorial realm area advances
            // CurrentAreaID and LastAreaID by one. It then starts the GOD_REALM tutorial without
            // waiting and exits, skipping the category switch and the save at the end.
            if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS))
            {
                if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM))
                {
                    if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID)
                    {
                        SeniaPlayerData.instance.CurrentAreaID++;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
                        isShowMobDie = false;
                        yield break;
                    }
                }
                else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON) && currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID)
                {
                    // Started without waiting, so flow continues into the category switch while
                    // the tutorial runs.
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
                }
            }
            else
            {
                // The first completion waits for the PROGRESS tutorial to finish before
                // continuing.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
            }

            Debug.Log("!$! 13432434324234 ---------" + areaCategory);

            switch (areaCategory)
            {
                case AreaCategory.minion:
                case AreaCategory.boss:
                    // When the next area is a boss_towertop or boss_bgm, the player is saved and
                    // sent to the next map, and the method returns early. Otherwise the home-top
                    // settings are updated and the player moves to the next position within the
                    // map.
                    if (areaDicTable.ContainsKey(currentAreaID + 1))
                    {
                        AreaCategory nextCategory = areaDicTable[currentAreaID + 1].category;
                        if (nextCategory == AreaCategory.boss_towertop || nextCategory == AreaCategory.boss_bgm) //如果,下個關卡是王座的,儲存真次成功
                        {
                            SeniaPlayerData.SaveToPlayerPrefs();
                            Timing.RunCoroutine(State_GotoNextAreaMap(true, false));
                            isShowMobDie = false;
                            yield break;
                        }
                    }

                    UpdateHometopSetting(currentAreaID, false);

                    // Not awaited; this coroutine falls through to the final save in the same
                    // frame.
                    Timing.RunCoroutine(State_GotoNextAreaPos());

                    isShowMobDie = false;
                    break;

                case AreaCategory.boss_changearea:
                    // Records the cleared map before moving on to the next map with both flags
                    // true.
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting(currentAreaID, false);
                    Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                    isShowMobDie = false;
                    break;

                case AreaCategory.boss_op:
                    // After the prologue is cleared, the player advances to the next area if one
                    // exists, then returns home after 1 second. On the first clear it marks the
                    // prologue done, disables the back button and opens the movie player with
                    // SetupOpeningMovie. This branch makes no scene change itself.
                    if (SeniaPlayerData.instance.isClearPrologue)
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
                        SeniaPlayerData.instance.isClearPrologue = true;
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID, false);
                        UIManager.instance.StopUseBackBtn = true;
                        UIManager.instance.OpenUI<MoviePlayerUI>("UI/ui_movieplayer", SetupOpeningMovie);
                    }
                    break;

                case AreaCategory.boss_home:
                    // In ranking mode the clear is not recorded and the area is not advanced. The
                    // quest-clear run-out still plays.
                    if (!RankingManager.instance.isActive)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID, false);
                    }

                    if (areaDicTable.ContainsKey(currentAreaID + 1) && !RankingManager.instance.isActive)
                    {
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    }

                    // Set before the event is sent. The loop below waits until other code resets
                    // it; if nothing does, ChangeToHomeTopScene is never reached.
                    isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                    if (currentPartnerAnimController != null)
                    {
                        currentPartnerAnimController.Run();
                    }

                    characterControllerBase.PlayRun();

                    // Senia and the partner slide to local X 1440 over 2 seconds. The 4-second
                    // wait below lets the tween finish before the partner is moved out.
                    LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                    LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);

                    yield return Timing.WaitForSeconds(4f);

                    if (currentPartnerAnimController != null)
                    {
                        // Nulled after Moveout so later steps do not drive a controller that has
                        // left the scene.
                        currentPartnerAnimController.Moveout();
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
                    // The branches are tried in order: god realm, realm, boss_towertop without a
                    // boss jump, then the realm_changearea fallback. A god realm goes straight
                    // back to the home-top scene.
                    if (isQuestComplete && SeniaPlayerData.instance.SelectGodRealmIdx != -1) //如果是神界領域
                    {
                        Debug.Log("!! 1111111111111111111============");
                        ChangeToHomeTopScene();
                    }
                    else if (isQuestComplete && SeniaPlayerData.instance.SelectRealmIdx != -1) //如果是領域
                    {
                        Debug.Log("!! 22222222222222222============");
                        realmFinder.isChallenge = false;
                        // Steps back one from LastAreaID, so the map move below restarts from
                        // LastAreaID - 1. For example, LastAreaID 50 gives currentAreaID 49, and
                        // the checks below look at area 51.
                        currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;

                        int selectRealmIdx = SeniaPlayerData.instance.SelectRealmIdx;
                        // Logged while the index is still valid. ListRealmId and
                        // ListRealmRemainTime lose the same index so the two lists stay parallel,
                        // and then the selection is cleared.
                        SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[selectRealmIdx].ToString());
                        SeniaPlayerData.instance.ListRealmId.RemoveAt(selectRealmIdx);
                        SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(selectRealmIdx);
                        SeniaPlayerData.instance.SelectRealmIdx = -1;

                        //檢查是否可以開啟下個關
                        if (SeniaPlayerData.instance.LastAreaProgress == 100 && areaDicTable.ContainsKey(currentAreaID + 2))
                        {
                            //檢查下個關卡是否為王寵關
                            if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_changearea)
                            {
                                // CanJumpToBossArea is set only when LastAreaProgress is exactly
                                // 100 and area LastAreaID + 1 exists and is boss_changearea, boss,
                                // boss_home, boss_towertop or boss_bgm. Any other category leaves
                                // it unchanged.
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss)  //如果下個關卡是王關
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_home)  //如果下個關卡是頭目
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_towertop)  //如果下個關卡是頭目
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_bgm)  //如果下個關卡是頭目
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                        }

                        //重新從LastAreaID - 1 移動到
                        Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                    }
                    else if (areaCategory == AreaCategory.boss_towertop && isQuestComplete && !SeniaPlayerData.instance.CanJumpToBossArea) //如果是王座，通關王座回大廳
                    {
                        // The boss_towertop clear records the map and calls UpdateHometopSetting
                        // with true, the only such call in this method. It then resets both area
                        // IDs to -1 and unlocks partner 713.
                        Debug.Log("!! 3333333============");
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID, true);

                        SeniaPlayerData.instance.CurrentAreaID = -1;
                        SeniaPlayerData.instance.LastAreaID = -1;

                        //開啟完結篇
                        SeniaPlayerData.instance.UnlockPartner(713);       //開啟提恩

                        // The opening/ending loading UI is awaited, then a 1-second pause, before
                        // returning to the home-top scene.
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));

                        yield return Timing.WaitForSeconds(1f);

                        ChangeToHomeTopScene();
                    }
                    else if (areaCategory == AreaCategory.realm_changearea && isQuestComplete)
                    {
                        Debug.Log("!! 444444============");
                        Debug.LogWarning("紀錄異常");
                        // Fallback for a realm_changearea clear outside a realm. If LastAreaID is
                        // in the table and is not itself a realm_changearea, the player re-enters
                        // from there. Otherwise the area and realm selections are all reset to -1
                        // and the quest-clear run-out leads home. For example, LastAreaID -1 is
                        // not a key, so it takes the reset path.
                        bool somethingBroke = false;
                        if (areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID))
                        {
                            if (areaDicTable[SeniaPlayerData.instance.LastAreaID].category != AreaCategory.realm_changearea)
                            {
                                currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                                Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                            }
                            else
                            {
                                somethingBroke = true;
                            }
                        }
                        else
                        {
                            somethingBroke = true;
                        }

                        if (somethingBroke)
                        {
                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                            SeniaPlayerData.instance.SelectRealmIdx = -1;
                            SeniaPlayerData.instance.SelectGodRealmIdx = -1;
                            isShowingQuestClear = true;
                            // Same pause, event and wait-on-flag pattern as boss_home, so the
                            // quest clear shows before the scene changes.
                            yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                            EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                            if (areaCategory == AreaCategory.realm_changearea)
                            {
                                if (currentPartnerAnimController != null)
                                {
                                    currentPartnerAnimController.Run();
                                }

                                characterControllerBase.PlayRun();

                                LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                                LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);

                                yield return Timing.WaitForSeconds(4f);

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
                    break;

                case AreaCategory.boss_bgm:
                    // Outside ranking mode the clear is recorded. The area advances by one, or
                    // both IDs go to -1 when this was the last area in the table.
                    if (!RankingManager.instance.isActive)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID, false);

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

                        LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                        LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);

                        if (currentPartnerAnimController != null)
                        {
                            currentPartnerAnimController.Moveout();
                            currentPartnerAnimController = null;
                        }
                    }

                    // Runs in ranking mode too, so the quest clear is always shown before
                    // returning home.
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

                case AreaCategory.debug:
                    // Debug areas use their own move coroutine and skip the dialog-driven
                    // transitions.
                    Timing.RunCoroutine(State_DebugGotoNextAreaPos());
                    isShowMobDie = false;
                    break;

                default:
                    // Unhandled categories only log and clear the flag; the player stays where
                    // they are.
                    Debug.LogWarning("areaCategory=" + areaCategory);
                    isShowMobDie = false;
                    break;
            }
            // Reached by every case that did not exit early. The save persists the area ID and
            // clear changes made above.
            isShowMobDie = false;
            SeniaPlayerData.SaveToPlayerPrefs();
            yield break;
        }
        else                                    //quest not complete
        {
            // Relies on enum order: categories up to boss count as minion-type areas. The realm
            // selection is cleared, and isPause takes the result of
            // realmFinder.CheckReachKillAmount.
            if (areaCategory <= AreaCategory.boss) //小怪關，要判斷是否是領域進戰，如果是領域，要先判斷是否kill over
            {
                SeniaPlayerData.instance.SelectRealmIdx = -1;
                isPause = realmFinder.CheckReachKillAmount();
            }

            DestroyCurrentBattleMob();

            // Saved before the waits below, so progress is kept even if the coroutine is stopped
            // during them.
            SeniaPlayerData.SaveToPlayerPrefs();

            if (dieType >= 0)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            }

            receivedAnimAtkEvent.Clear();

            // Cleared before the next-phase guard, so the death state ends even when the next
            // phase is not started here.
            isShowMobDie = false;
            // Checked once here and again after the tutorial, because the tutorial yields frames
            // during which another caller can set the flag.
            if (isShowNextPhaseMob)
            {
                Debug.LogError("State_ShowNextPhaseMob 不可重複1");
                yield break;
            }

            // The CHARACTER_LV_UP tutorial runs once SP reaches 9 and the tutorial is not yet
            // done; at SP 8 it is skipped.
            if (SeniaPlayerData.instance.SP >= 9 && TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP) == false)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
            }
            if (isShowNextPhaseMob)
            {
                Debug.LogError("State_ShowNextPhaseMob 不可重複2");
            }
            else
            {
                // Set before the coroutine starts, so a second caller sees it and does not start a
                // duplicate phase.
                isShowNextPhaseMob = true;
                Timing.RunCoroutine(State_ShowNextPhaseMob());
            }
        }
    }
}
