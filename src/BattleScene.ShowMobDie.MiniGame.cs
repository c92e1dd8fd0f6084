/*
 * Runs as a MEC coroutine when the current battle mob dies, flees or is consumed. It first blocks
 * attacks and waits, with a timeout, for any skill, partner or fairy attack still in progress.
 * Then it drops rewards, plays the death animation and runs any tutorials the drops call for. If
 * the area's quest is complete, a switch on the area category decides whether to move within the
 * map, change map, play a movie, open a mini game or return to the home top scene, and then saves
 * player data. Otherwise it hands over to State_ShowNextPhaseMob. Each return path clears
 * isShowMobDie, and the next-mob branch also guards isShowNextPhaseMob so that the next-phase
 * coroutine is not started twice.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Firebase;
using Firebase.Auth;
using Firebase.Analytics;
using Firebase.Database;
using MovementEffects;

public partial class BattleScene : MonoBehaviour
{ 
    /* 怪物死亡 */
    private IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType = BattleMobDieType.Normal)
    {
        // Stops new attacks on the mob and disables the retire-boss and group-skill buttons before
        // any waiting, so no new hit can start while the death sequence runs.
        canAttackMob = false;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, new object[] { false });
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, new object[] { false });
        // The literal 0 is converted to BattleMobDieType, so this tests for whichever member has
        // the value zero. Only that die type broadcasts BattleMobDie.
        if (dieType == 0)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, new object[] { true });
        }


        // Each wait is capped at 10 seconds by subtracting Time.deltaTime every frame. At 60 fps
        // that is about 600 frames, after which it logs an error and goes on anyway instead of
        // hanging.
        float tempTimeout = 10;
        while (isSkillAttackMob || isPartnerAttackMob)
        {
            tempTimeout -= Time.deltaTime;
            if (tempTimeout < 0)
            {
                Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }


        // The timer is reset, so the fairy wait gets its own 10 seconds and both waits together
        // can last about 20 seconds.
        tempTimeout = 10;
        while (isFairyAttackMob)
        {
            tempTimeout -= Time.deltaTime;
            if (tempTimeout < 0)
            {
                Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }

        // The category is read once here and drives every later branch. It stays the same even if
        // currentAreaID is changed further down.
        AreaCategory areaCategory = areaDicTable[currentAreaID].category;

        // This stays (0,0) for a fleeing mob, so neither drop tutorial below can start in that
        // case.
        Vector2 dropCheck = new Vector2(0, 0);
        // A mob that flees gives no SP or item drops, no ad chest and no RealmCounter event.
        if (dieType != BattleMobDieType.Flee)
        {
            // DropItemAndWeapon returns a vector whose x and y components, when nonzero, start the
            // summon-partner and weapon-upgrade tutorials after the death animation.
            DropOutSp(false);
            dropCheck = DropItemAndWeapon();

            //打寶箱？
            if (dropAdsChest && areaCategory == AreaCategory.minion)
            {
                // The ad chest is only dropped in minion areas, and only when the dropAdsChest
                // flag is set.
                DropAdsChest();
            }
            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter, new object[] { });
        }


        //播放動畫
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.MobDie, 15f)));

        // The tutorials are awaited one after the other. If both components are nonzero, the
        // summon-partner tutorial finishes before the weapon one starts.
        if (dropCheck.x != 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }

        //有掉武器, 要開強化武器新手教學
        if (dropCheck.y != 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }

        //清除被打到的怪物Hp
        UpdateMobHpBar(false);

        //檢查是否過關
        bool isQuestComplete = false;
        // Quest completion is never evaluated for a flee, so a fleeing mob always takes the
        // non-complete path further down.
        if (dieType != BattleMobDieType.Flee)
        {
            isQuestComplete = UpdateQuestCompleteState();
        }
        // The map bar is updated whenever a realm or god realm is selected. With neither selected,
        // it is skipped while CanJumpToBossArea is set.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[] { areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress() });
        }
        else if (SeniaPlayerData.instance.SelectGodRealmIdx != -1)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[] { areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress() });
        }
        else
        {
            if (!SeniaPlayerData.instance.CanJumpToBossArea)
            {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[] { areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress() });
            }
        }

        
        //過關了?
        bool isJumpToBossArea = areaCategory != AreaCategory.realm_changearea && areaCategory != AreaCategory.boss_towertop && areaCategory != AreaCategory.boss_towertop && !RankingManager.instance.isActive && SeniaPlayerData.instance.CanJumpToBossArea;
        // isJumpToBossArea is true only outside realm_changearea and boss_towertop, with no active
        // ranking and CanJumpToBossArea set. In that case even a completed quest falls through to
        // the next-mob path instead of the area switch.
        if (isQuestComplete && !isJumpToBossArea)
        {
            Debug.Log("quest complete");

            /* 紀錄迷宮層數/Boss */
            SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
            // Besides the per-area log, boss categories also log the map.
            if (areaCategory == AreaCategory.boss_home || areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop || areaCategory == AreaCategory.boss_bgm)
            {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }

            // The mob is destroyed before the optional SkillEnd wait, so that wait cannot depend
            // on the mob object still existing.
            DestroyCurrentBattleMob();

            // Deaths by Consume or Skill wait for the SkillEnd animation event before moving on to
            // the dialog.
            if (dieType == BattleMobDieType.Consume || dieType == BattleMobDieType.Skill)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            }
            // Empties the buffer of received attack animation events before the dialog and any
            // area change.
            receivedAnimAtkEvent.Clear();

            /* 最終BOSS等待更久動畫 */
            bool isFinalBoss = false;
            // boss_op and boss_towertop count as final bosses. For these, the cameras tagged
            // BattleCamera are collected just before the dialog is shown with the final-boss flag.
            if (areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop)
            {
                isFinalBoss = true;
                listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera");

            }
            
            // Blocks until the clear dialog coroutine finishes. All tutorial and area-change steps
            // below run only after it.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog(false, isFinalBoss)));


            /*********************
             *   過關 & 新手教學   *
             *   ******************/
            if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS))
            {
                // Until the PROGRESS tutorial is complete, it is awaited here and the switch below
                // still runs afterwards.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
            }
            else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM))
            {
                // On the tutorial realm area, the saved area is advanced by one and LastAreaID
                // mirrors it. The GOD_REALM tutorial is started without waiting, and the method
                // returns early, skipping both the switch and the final save.
                if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID)
                {
                    SeniaPlayerData.instance.CurrentAreaID++;
                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
                    isShowMobDie = false;
                    yield break;
                }
            }
            else
            {
                // FREE_MOON_MOON is started without being awaited, so the area switch below runs
                // at once alongside it.
                if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON) && currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID)
                {
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
                }
            }

            Debug.Log("!$! 13432434324234 ---------" + areaCategory);

            // Every case either starts the next area, map or scene itself or waits for a scene
            // change. A break reaches the shared clear-and-save block after the switch.
            switch (areaCategory)
            {
                // minion and boss areas normally move to the next position in the same map. If the
                // next area is boss_towertop or boss_bgm, the code saves and switches maps
                // directly instead. For example, with currentAreaID 41 and area 42 being boss_bgm,
                // it saves and runs State_GotoNextAreaMap(true, false).
                case AreaCategory.minion:
                case AreaCategory.boss:
                    if (areaDicTable.ContainsKey(currentAreaID + 1))
                    {
                        AreaCategory nextCaged = areaDicTable[currentAreaID + 1].category;
                        if (nextCaged == AreaCategory.boss_towertop || nextCaged == AreaCategory.boss_bgm)
                        {
                            /* 直接存檔 */
                            SeniaPlayerData.SaveToPlayerPrefs(true);

                            /* 直接換場景 */
                            Timing.RunCoroutine(State_GotoNextAreaMap(true, false));
                            isShowMobDie = false;
                            // This exit returns before the shared save, because the save was
                            // already done just above.
                            yield break;
                        }
                    }

                    /* 紀錄打過城幫 */
                    UpdateHometopSetting(currentAreaID);

                    /* 前往下一區 */
                    Timing.RunCoroutine(State_GotoNextAreaPos());
                    isShowMobDie = false;

                    break;
                // A cleared boss_changearea marks its map as cleared and switches maps through
                // State_GotoNextAreaMap without advancing CurrentAreaID here.
                case AreaCategory.boss_changearea:

                    /* 標記通關 */
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);

                    /* 紀錄打過城幫 */
                    UpdateHometopSetting(currentAreaID);

                    /* 轉場景 */
                    Timing.RunCoroutine(State_GotoNextAreaMap());
                    isShowMobDie = false;


                    break;
                // boss_op plays out differently the first time. If isClearPrologue is already set,
                // it only advances the area, if a next one exists, and returns home after one
                // second. Otherwise it sets the flag, records the clear and plays a movie.
                case AreaCategory.boss_op:
                    if (SeniaPlayerData.instance.isClearPrologue)
                    {
                        /* 下一關解鎖跳章節flag (operetion一定是家裡關卡) */
                        if (areaDicTable.ContainsKey(currentAreaID + 1))
                        {
                            // LastAreaID is always copied from the new CurrentAreaID so that both
                            // point to the same next area.
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }
                        yield return Timing.WaitForSeconds(1f);

                        ChangeToHomeTopScene();
                        isShowMobDie = false;
                    }
                    else
                    {
                        // The flag is set before the movie starts. The save after the switch,
                        // which runs while the movie UI is still loading, therefore already stores
                        // it.
                        SeniaPlayerData.instance.isClearPrologue = true;

                        /* 標記通關 */
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);

                        /* 紀錄打過城幫 */
                        UpdateHometopSetting(currentAreaID);

                        //讀電影
                        UIManager.instance.StopUseBackBtn = true;
                        // OpenUI only registers a callback, so the switch breaks straight away.
                        // The area advance inside the video callback happens after the save that
                        // follows the switch.
                        UIManager.instance.OpenUI<MoviePlayerUI>("UI/ui_movieplayer", (UIManager.OpenComplete<MoviePlayerUI>)((MoviePlayerUI component) =>
                        {
                            // isAutoHide is set on the component before the video is loaded.
                            component.isAutoHide = true;
                            // The lambda passed here is what either moves on to the next area map
                            // or, when no next area exists, closes the player and opens mini game
                            // 4.
                            component.LoadLocalVideo(800287, false, () =>
                            {
                                /* 前往下一區 */
                                if (areaDicTable.ContainsKey(currentAreaID + 1))
                                {
                                    SeniaPlayerData.instance.CurrentAreaID += 1;
                                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;

                                    /* 前往下一區 */
                                    Timing.RunCoroutine(State_GotoNextAreaMap());
                                    isShowMobDie = false;
                                    UIManager.instance.CloseUI<MoviePlayerUI>();
                                }
                                else
                                {
                                    /* 開小遊戲 */
                                    UIManager.instance.CloseUI<MoviePlayerUI>();
                                    // The mini game is reached only when areaDicTable has no entry
                                    // for currentAreaID + 1.
                                    SceneManager.instance.OpenMiniGame(4);
                                }

                            });
                        }), UIManager.TransferEffect.NONE, false);
                    }
                    break;
                // boss_home records the clear and advances the area only when no ranking is
                // active. The quest-clear presentation and the return home run in both cases.
                case AreaCategory.boss_home:

                    /* 標記通關 */
                    if (!RankingManager.instance.isActive)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);

                        /* 紀錄打過城幫 */
                        UpdateHometopSetting(currentAreaID);
                    }

                    /* 下一關解鎖跳章節flag */
                    if (areaDicTable.ContainsKey(currentAreaID + 1) && !RankingManager.instance.isActive)
                    {
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    }

                    // isShowingQuestClear is set here and then polled below. Nothing in this
                    // method clears it, so the return home waits until it becomes false.
                    isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[] { });

                    /* 玩家離開戰場 */
                    if (currentPartnerAnimController != null)
                    {
                        // The partner is told to run before the tweens start, so it animates while
                        // it moves off screen.
                        currentPartnerAnimController.Run(true);
                    }

                    characterControllerBase.PlayRun();
                    // Both the player and the partner offsets tween to local x 1440 over 2
                    // seconds. The 4-second wait that follows covers the tween plus 2 more
                    // seconds.
                    LeanTween.moveLocalX(offsetSenia, 1440, 2);
                    LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2);

                    yield return Timing.WaitForSeconds(4f);

                    if (currentPartnerAnimController != null)
                    {
                        // After the run-off, the partner controller is moved out and the reference
                        // is cleared, so later null checks skip it.
                        currentPartnerAnimController.Moveout(true);
                        currentPartnerAnimController = null;
                    }

                    while (isShowingQuestClear)
                    {
                        yield return Timing.WaitForOneFrame;
                    }
                    // A short 0.2 second pause after the quest-clear flag drops, before the scene
                    // changes.
                    yield return Timing.WaitForSeconds(0.2f);
                    ChangeToHomeTopScene();

                    isShowMobDie = false;
                    break;
                // boss_towertop and realm_changearea check four cases in order: god realm cleared,
                // realm cleared, final boss beaten, and recovery for a realm with no valid return
                // area. isQuestComplete is always true inside this block, so the order of the
                // checks is what picks the case.
                case AreaCategory.boss_towertop:
                case AreaCategory.realm_changearea:

                    if (isQuestComplete && SeniaPlayerData.instance.SelectGodRealmIdx != -1)
                    {
                        // Leaving a god realm restores CurrentAreaID from LastAreaID before the
                        // clear is saved and logged.
                        SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                        SeniaPlayerData.instance.SaveClearGodRealm();
                        SeniaAnalyticsManager.LogGodRealm("clear", SeniaPlayerData.instance.SelectGodRealmIdx.ToString());

                        isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[] { });

                        // Only realm_changearea plays the run-off. A towertop god realm goes
                        // straight to waiting on the quest-clear flag.
                        if (areaCategory == AreaCategory.realm_changearea)
                        {
                            /* 玩家離開戰場 */
                            if (currentPartnerAnimController != null)
                            {
                                currentPartnerAnimController.Run(true);
                            }

                            characterControllerBase.PlayRun();
                            LeanTween.moveLocalX(offsetSenia, 1440, 2);
                            LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2);

                            yield return Timing.WaitForSeconds(4f);

                            if (currentPartnerAnimController != null)
                            {
                                currentPartnerAnimController.Moveout(true);
                                currentPartnerAnimController = null;
                            }
                        }

                        while (isShowingQuestClear)
                        {
                            yield return Timing.WaitForOneFrame;
                        }
                        yield return Timing.WaitForSeconds(0.2f);
                        ChangeToHomeTopScene();
                        break;
                    }

                    if (isQuestComplete && SeniaPlayerData.instance.SelectRealmIdx != -1)
                    {
                        // Clearing a normal realm ends the challenge and sets currentAreaID to one
                        // below LastAreaID. For example, LastAreaID 30 gives currentAreaID 29, and
                        // the +2 lookups below then inspect area 31.
                        realmFinder.isChallenge = false;

                        currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                        int realmClearIndex = SeniaPlayerData.instance.SelectRealmIdx;
                        // The realm id is logged before RemoveAt, because the entry at
                        // realmClearIndex is gone afterwards. Both lists are trimmed at the same
                        // index so that they stay aligned.
                        SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[realmClearIndex].ToString());
                        SeniaPlayerData.instance.ListRealmId.RemoveAt(realmClearIndex);
                        SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(realmClearIndex);
                        SeniaPlayerData.instance.SelectRealmIdx = -1;

                        //物攻寶箱 or 大魔王? (天界)
                        if (SeniaPlayerData.instance.LastAreaProgress == 100)
                        {
                            if (areaDicTable.ContainsKey(currentAreaID + 2) && areaDicTable[currentAreaID + 2].category == AreaCategory.boss_changearea)
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable.ContainsKey(currentAreaID + 2) && areaDicTable[currentAreaID + 2].category == AreaCategory.boss)
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable.ContainsKey(currentAreaID + 2) && areaDicTable[currentAreaID + 2].category == AreaCategory.boss_home)
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable.ContainsKey(currentAreaID + 2) && areaDicTable[currentAreaID + 2].category == AreaCategory.boss_towertop)
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable.ContainsKey(currentAreaID + 2) && areaDicTable[currentAreaID + 2].category == AreaCategory.boss_bgm)
                            {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                        }
                        // The map change is started without waiting, and break leaves the switch
                        // for the shared save.
                        Timing.RunCoroutine(State_GotoNextAreaMap());
                        break;
                    }


                    /* 打完大魔王 */
                    if (areaCategory == AreaCategory.boss_towertop && isQuestComplete && !SeniaPlayerData.instance.CanJumpToBossArea)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID, true);

                        /* 紀錄重set過關卡, 關卡set到-1 要回樂園 */
                        SeniaPlayerData.instance.CurrentAreaID = -1;
                        SeniaPlayerData.instance.LastAreaID = -1;

                        /* 住戶解鎖: 蘇奈亞 */
                        SeniaPlayerData.instance.UnlockPartner(713);

                        // The ending loading UI coroutine is awaited in full, then one more second
                        // passes before the home scene.
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));

                        yield return Timing.WaitForSeconds(1f);
                        ChangeToHomeTopScene();
                        break;
                    }


                    /* 解決破版: 紀錄點前後一關都是realm區, 連跑起來 */
                    if (areaCategory == AreaCategory.realm_changearea && isQuestComplete)
                    {
                        Debug.LogWarning("紀錄異常");
                        bool isError = false;
                            
                        //往回找一關
                        if (areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID))
                        {
                            //往回找是不是realm區
                            if (areaDicTable[SeniaPlayerData.instance.LastAreaID].category != AreaCategory.realm_changearea)
                            {
                                currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                                Timing.RunCoroutine(State_GotoNextAreaMap());
                                // This break exits the whole switch, not just the if, so the error
                                // branch is skipped.
                                break;
                            }
                            else
                            {
                                isError = true;
                            }
                        }
                        else
                        {
                            isError = true;
                        }

                        if (isError)
                        {
                            // Clearing both selection indices, besides the area ids, keeps the
                            // next start out of any realm or god realm state.
                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                            SeniaPlayerData.instance.SelectRealmIdx = -1;
                            SeniaPlayerData.instance.SelectGodRealmIdx = -1;

                            isShowingQuestClear = true;
                            yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                            EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[] { });

                            if (areaCategory == AreaCategory.realm_changearea)
                            {
                                /* 玩家離開戰場 */
                                if (currentPartnerAnimController != null)
                                {
                                    currentPartnerAnimController.Run(true);
                                }

                                characterControllerBase.PlayRun();
                                LeanTween.moveLocalX(offsetSenia, 1440, 2);
                                LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2);

                                yield return Timing.WaitForSeconds(4f);

                                if (currentPartnerAnimController != null)
                                {
                                    currentPartnerAnimController.Moveout(true);
                                    currentPartnerAnimController = null;
                                }
                            }

                            while (isShowingQuestClear)
                            {
                                yield return Timing.WaitForOneFrame;
                            }
                            yield return Timing.WaitForSeconds(0.2f);
                            ChangeToHomeTopScene();
                            break;
                        }
                    }

                    break;
                    
                // boss_bgm saves progress only outside rankings. When it is the last area, the ids
                // are reset to -1 instead of advanced.
                case AreaCategory.boss_bgm:

                    /* 好像在刷排行榜的話, 不會進度存檔 */
                    if (!RankingManager.instance.isActive)
                    {
                        /* 標記通關 */
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);

                        //隱藏村莊提示
                        UpdateHometopSetting(currentAreaID);

                        /* 下一關解鎖跳章節flag */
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

                        /* 玩家離開戰場 */
                        if (currentPartnerAnimController != null)
                        {
                            // Unlike the other run-off sequences, this one has no 4-second wait.
                            // The partner is moved out right after the tweens start, and the
                            // quest-clear pause follows.
                            currentPartnerAnimController.Run(true);
                        }

                        characterControllerBase.PlayRun();
                        LeanTween.moveLocalX(offsetSenia, 1440, 2);
                        LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2);

                        if (currentPartnerAnimController != null)
                        {
                            currentPartnerAnimController.Moveout(true);
                            currentPartnerAnimController = null;
                        }
                    }

                    // Shown whether or not a ranking is active. Only the progress and run-off
                    // steps above depend on the ranking check.
                    isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[] { });

                    while (isShowingQuestClear)
                    {
                        yield return Timing.WaitForOneFrame;
                    }
                    yield return Timing.WaitForSeconds(0.2f);
                    ChangeToHomeTopScene();

                    isShowMobDie = false;

                    break;
                case AreaCategory.debug:
                    // debug areas move on through their own position coroutine.
                    Timing.RunCoroutine(State_DebugGotoNextAreaPos());
                    isShowMobDie = false;
                    break;

                default:
                    // Unhandled categories only log a warning. The flag is still cleared and the
                    // data saved below.
                    Debug.LogWarning("areaCategory=" + areaCategory);
                    isShowMobDie = false;

                    break;

            }
            // Every case that breaks out of the switch ends here: the death state is cleared and
            // player data is saved, even while a fire-and-forget coroutine started above is still
            // running.
            isShowMobDie = false;

            /* 存檔 */
            SeniaPlayerData.SaveToPlayerPrefs(true);
            yield break;
        }

        //異界離開
        if (areaCategory <= AreaCategory.boss)
        {
            SeniaPlayerData.instance.SelectRealmIdx = -1;
            isPause = realmFinder.CheckReachKillAmount();
        }

        // Same teardown order as the quest-complete path: destroy the mob, wait for SkillEnd if
        // needed, then clear the buffered attack events.
        DestroyCurrentBattleMob();


        if (dieType == BattleMobDieType.Consume || dieType == BattleMobDieType.Skill)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
        }

        
        // Cleared before isShowMobDie drops, so the next mob starts with an empty event buffer.
        receivedAnimAtkEvent.Clear();

        /* 停止顯示怪物死亡特效, 進入下一隻 */
        isShowMobDie = false;

        /* For next mob */
        if (isShowNextPhaseMob)
        {
            // If a next-phase mob is already being shown, it logs and stops without starting
            // another one.
            Debug.LogError("State_ShowNextPhaseMob 不可重複1");
            yield break;
        }

        // With at least 9 SP and the CHARACTER_LV_UP tutorial not yet done, that tutorial is
        // awaited before the next mob appears.
        if (SeniaPlayerData.instance.SP >= 9 && !TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP))
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
        }

        // Checked again because other code can set the flag during the frames spent awaiting the
        // tutorial above.
        if (isShowNextPhaseMob)
        {
            Debug.LogError("State_ShowNextPhaseMob 不可重複2");
        }
        else
        {
            // The flag is set before the coroutine starts, so any check in between sees the next
            // phase as already running.
            isShowNextPhaseMob = true;
            Timing.RunCoroutine(State_ShowNextPhaseMob());
        }
        yield break;
    }
}
