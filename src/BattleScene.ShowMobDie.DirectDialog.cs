/*
 * Runs the whole sequence that follows a battle mob's death as a frame-stepped coroutine. It
 * blocks new attacks and first waits, with a time limit, for attacks still in progress. Unless the
 * mob fled, it grants drops. It then waits for the death animation and updates quest progress. If
 * the area's quest is cleared and no boss jump is pending, a switch on the area category picks the
 * next step: advance within the map, load the next map, play a movie, finish a realm or god realm,
 * or return to the home scene. Otherwise the mob is removed and the next-phase mob coroutine
 * starts. The flags isShowMobDie, isShowingQuestClear and isShowNextPhaseMob are shared with other
 * parts of the class to keep these stages from overlapping.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
///     戰鬥場景資訊
/// </summary>
public partial class BattleScene : MonoBehaviour
{
    #region 生怪/死怪/打怪

    /// <summary>
    /// dieType Flee means the mob escaped, so there are no drops, no realm counter event and no
    /// quest check. The dieType &gt;= 0 tests below compare the enum's underlying value, and they
    /// decide whether to wait for the SkillEnd animation event.
    /// </summary>
    private IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType)
    {
        // Attacks and the boss-retire and group-skill buttons are disabled first, so no new hit or
        // menu action can start while the death sequence runs.
        canAttackMob = false;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, false);
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, false);
        // Only a fleeing mob sends BattleMobDie here, with true as its argument.
        if (dieType == BattleMobDieType.Flee)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, true);
        }

        // Each wait loop has its own 10 second budget, reduced by the frame delta. At 60 fps that
        // is about 600 frames. On timeout it logs an error and carries on instead of hanging the
        // coroutine.
        var timer = 10f;
        while (isSkillAttackMob || isPartnerAttackMob)
        {
            timer -= Time.deltaTime;
            if (timer < 0f)
            {
                Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }

            yield return Timing.WaitForOneFrame;
        }

        // The fairy wait runs after the skill and partner wait, so the worst case is about 20
        // seconds before drops are handled.
        timer = 10f;
        while (isFairyAttackMob)
        {
            timer -= Time.deltaTime;
            if (timer < 0f)
            {
                Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }

            yield return Timing.WaitForOneFrame;
        }

        // The category is read once and drives every later branch. The dictionary indexer throws
        // if currentAreaID is not in the table.
        var areaCategory = areaDicTable[currentAreaID].category;
        // The Vector2 is used as a pair of flags filled by DropItemAndWeapon. A fleeing mob leaves
        // it at (0, 0), so neither follow-up tutorial runs.
        var getWeapon = new Vector2(0, 0); //記錄獲得 weapon 及 item 的訊息 [0]獲得weapon [1]獲得item
        //獲得item 及 weapon
        if (dieType != BattleMobDieType.Flee)
        {
            // SP is dropped before items and weapons. This whole block is skipped for Flee.
            DropOutSp();
            //獲得 item
            getWeapon = DropItemAndWeapon();
            //獲得廣告寶箱
            if (dropAdsChest)
            {
                // An ads chest needs both dropAdsChest set and a minion area.
                if (areaCategory == AreaCategory.minion)
                {
                    DropAdsChest();
                }
            }
            //討伐領域討伐次數
            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter);
        }

        //怪物死亡
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.MobDie, 15)));

        // The drop tutorials run only after the death animation, and the SUMMON_PARTNER tutorial
        // (x) comes before the WEAPON_LV_UP tutorial (y).
        if (getWeapon.x != 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(
                TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }

        if (getWeapon.y != 0)
        {
            yield return Timing.WaitUntilDone(
                Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }

        //任務列表打怪進度
        UpdateMobHpBar(false);

        //計算任務是否完成
        var questClear = false;
        // A fled mob can never clear the quest, so Flee always takes the else branch at the
        // bottom.
        if (dieType != BattleMobDieType.Flee)
        {
            questClear = UpdateQuestCompleteState();
        }

        // ，領域狀態或跳關魔王
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1)
        {
            // The map UI is refreshed while a realm or god realm is selected, or when no boss jump
            // is available. With a boss jump ready and no realm selected, it is not refreshed
            // here.
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname,
                GetQuestCompleteProgress());
        }
        else if (!SeniaPlayerData.instance.CanJumpToBossArea)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname,
                GetQuestCompleteProgress());
        }

        //是否已可跳關頭目
        var bossJump = areaCategory != AreaCategory.realm_changearea && areaCategory != AreaCategory.boss_towertop &&
                       areaCategory != AreaCategory.boss_towertop && !RankingManager.instance.isActive &&
                       SeniaPlayerData.instance.CanJumpToBossArea;
        // bossJump is true only outside realm_changearea and boss_towertop, with ranking inactive
        // and CanJumpToBossArea set. For example, a cleared minion area with CanJumpToBossArea
        // true skips this block and goes on to the next-phase mob below.
        if (questClear && !bossJump)
        {
            Debug.Log("quest complete");
            SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
            // The four boss categories log the map in addition to the area. Other categories log
            // only the area.
            if (areaCategory == AreaCategory.boss_op)
            {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }
            else if (areaCategory == AreaCategory.boss_home)
            {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }
            else if (areaCategory == AreaCategory.boss_towertop)
            {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }
            else if (areaCategory == AreaCategory.boss_bgm)
            {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }

            // The mob is destroyed before the SkillEnd wait, so the skill animation finishes
            // without it.
            DestroyCurrentBattleMob();

            if (dieType >= 0)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10)));
            }

            receivedAnimAtkEvent.Clear();
            // In boss_op and boss_towertop, the objects tagged BattleCamera are collected before
            // the dialog, which is told through its second argument that this is such a boss
            // clear.
            var bBossClearTower = areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop;
            if (bBossClearTower)
            {
                listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera");
            }

            // The clear dialog is awaited before any tutorial or transition.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog(false, bBossClearTower)));
#region 教學關卡
            // Only the first incomplete tutorial in the order PROGRESS, GOD_REALM, FREE_MOON_MOON
            // is considered on each clear.
            if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS))
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(
                    TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
            }
            else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM))
            {
                // In the god realm tutorial area, the player's area is advanced by one and
                // LastAreaID is kept equal to it. The tutorial starts without being awaited, and
                // the coroutine ends here, which skips the switch and the save at the end.
                if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID)
                {
                    SeniaPlayerData.instance.CurrentAreaID++;
                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    Timing.RunCoroutine(
                        TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
                    isShowMobDie = false;
                    yield break;
                }
            }
            else if (!TutorialManager.instance.IsCompleteTutorial(
                         TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON))
            {
                // FREE_MOON_MOON is started without waiting, and the switch below still runs.
                if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID)
                {
                    Timing.RunCoroutine(
                        TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
                }
            }

#endregion
            switch (areaCategory)
            {
                // Minion and boss areas share handling. Normally they stay on the same map and
                // move to the next area position.
                case AreaCategory.minion:
                case AreaCategory.boss:
                    //檢查是否有boss出現轉場動畫
                    if (areaDicTable.ContainsKey(currentAreaID + 1))
                    {
                        // If the next area is a tower-top or BGM boss, progress is saved and the
                        // next map loads with arguments (true, false), leaving the current
                        // position unchanged. The yield break skips the save at the end, which is
                        // why this save is needed here.
                        var areaCategoryNext = areaDicTable[currentAreaID + 1].category;
                        if (areaCategoryNext == AreaCategory.boss_towertop || areaCategoryNext == AreaCategory.boss_bgm)
                        {
                            SeniaPlayerData.SaveToPlayerPrefs(true);
                            Timing.RunCoroutine(State_GotoNextAreaMap(true, false));
                            isShowMobDie = false;
                            yield break;
                        }
                    }
                    UpdateHometopSetting(currentAreaID, false);
                    Timing.RunCoroutine(State_GotoNextAreaPos());
                    isShowMobDie = false;
                    break;
                // A map-change boss records its map as cleared and updates the home settings
                // before the next map loads.
                case AreaCategory.boss_changearea:
                    //任務清除
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    //關卡存檔
                    UpdateHometopSetting(currentAreaID, false);
                    Timing.RunCoroutine(State_GotoNextAreaMap());
                    isShowMobDie = false;
                    break;
                case AreaCategory.boss_op:
                    // Once the prologue is cleared, a boss_op win advances to the next area if one
                    // exists, waits one second and returns home. On the first win it marks the
                    // prologue cleared, saves the map and plays a movie instead.
                    if (SeniaPlayerData.instance.isClearPrologue)
                    {
                        if (areaDicTable.ContainsKey(currentAreaID + 1))
                        {
                            SeniaPlayerData.instance.CurrentAreaID++;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }

                        yield return Timing.WaitForSeconds(1);
                        ChangeToHomeTopScene();
                    }
                    else
                    {
                        SeniaPlayerData.instance.isClearPrologue = true;
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        //關卡存檔
                        UpdateHometopSetting(currentAreaID, false);
                        // The back button is blocked while the movie plays.
                        UIManager.instance.StopUseBackBtn = true;
                        // The OpenUI callback's second argument is the MoviePlayerUI. The callback
                        // passed to Init opens the direct dialog 0.1 seconds after the movie
                        // reports back, with 9 as the second argument.
                        UIManager.instance.OpenUI<MoviePlayerUI>("UI/ui_movieplayer", (x, y) =>
                        {
                            y.Init((id, str, time) =>
                            {
                                // Invoke looks the method up by its string name, so renaming
                                // OpenDirectDialog would stop this call without a compile error.
                                Invoke("OpenDirectDialog", 0.1f);
                            }, 9);
                        });
                    }

                    break;
                // In ranking mode a home boss clear saves nothing and leaves the area ids
                // unchanged, but it still shows the quest clear and returns home.
                case AreaCategory.boss_home:
                    //任務清除
                    if (!RankingManager.instance.isActive)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        //關卡存檔
                        UpdateHometopSetting(currentAreaID, false);
                    }

                    if (areaDicTable.ContainsKey(currentAreaID + 1) && !RankingManager.instance.isActive)
                    {
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    }

                    // The flag is raised before the clear event is sent, and the loop below waits
                    // for it to be lowered elsewhere before leaving the scene.
                    isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);
                    if (currentPartnerAnimController != null)
                    {
                        currentPartnerAnimController.Run();
                    }

                    characterControllerBase.PlayRun();
                    // The character and partner are moved 1440 units along local X over 2 seconds.
                    // The 4 second wait lets that finish before the partner moves out and its
                    // controller reference is dropped.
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
                    break;
                // Four branches are tried in order: god realm clear, realm clear, final tower-top
                // clear, and a realm_changearea recovery branch.
                case AreaCategory.boss_towertop:
                case AreaCategory.realm_changearea:
                    //任務清除
                    if (questClear && SeniaPlayerData.instance.SelectGodRealmIdx != -1)
                    {
                        //點開領域時把資訊存下來，過關的時候在還原回來
                        SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                        //更新神域資訊
                        SeniaPlayerData.instance.SaveClearGodRealm();
                        // The god realm clear is logged with the selected index. CurrentAreaID has
                        // just been restored from LastAreaID, which was stored when the realm was
                        // opened.
                        SeniaAnalyticsManager.LogGodRealm("clear", SeniaPlayerData.instance.SelectGodRealmIdx.ToString());
                        isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                        // Here OnShowQuestClearComplete is scheduled 2 seconds later instead of
                        // sending BattleShowQuestClear. Only realm_changearea plays the run-out
                        // before the flag wait.
                        Invoke("OnShowQuestClearComplete", 2f);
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
                    //無盡之塔通關
                    else if (questClear && SeniaPlayerData.instance.SelectRealmIdx != -1)
                    {
                        // currentAreaID is set to one below LastAreaID. For example, LastAreaID 50
                        // gives 49, and the jump check below then looks at area 51.
                        realmFinder.isChallenge = false;
                        currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                        var selectIdx = SeniaPlayerData.instance.SelectRealmIdx;
                        // The realm id is logged before removal because it is read by the same
                        // index. Both lists are removed at that index so they stay aligned, and
                        // then the selection is cleared.
                        SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[selectIdx].ToString());
                        SeniaPlayerData.instance.ListRealmId.RemoveAt(selectIdx);
                        SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(selectIdx);
                        SeniaPlayerData.instance.SelectRealmIdx = -1;
                        //檢查是否可跳關
                        if (SeniaPlayerData.instance.LastAreaProgress == 100)
                        {
                            // A boss jump is unlocked only when LastAreaProgress is exactly 100
                            // and the area after LastAreaID is one of the five boss categories.
                            if (areaDicTable.ContainsKey(currentAreaID + 2))
                            {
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

                        Timing.RunCoroutine(State_GotoNextAreaMap());
                    }
                    else if (areaCategory == AreaCategory.boss_towertop && questClear &&
                             !SeniaPlayerData.instance.CanJumpToBossArea)
                    {
                        // The final tower-top clear saves the map, updates the home settings with
                        // true and resets both area ids to -1 before partner 713 is unlocked.
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID, true);
                        //免費魔神了
                        SeniaPlayerData.instance.CurrentAreaID = -1;
                        SeniaPlayerData.instance.LastAreaID = -1;
                        SeniaPlayerData.instance.UnlockPartner(713);

                        // The ending loading UI is awaited, then a one-second pause, before
                        // returning home.
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));
                        yield return Timing.WaitForSeconds(1);
                        ChangeToHomeTopScene();
                    }
                    else if (areaCategory == AreaCategory.realm_changearea && questClear)
                    {
                        // This branch is reached when neither a realm nor a god realm is selected.
                        // It resumes from LastAreaID if that area exists and is not itself
                        // realm_changearea. Otherwise it finishes the run.
                        Debug.LogWarning("紀錄異常");
                        var isFinish = false;

                        if (areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID))
                        {
                            if (areaDicTable[SeniaPlayerData.instance.LastAreaID].category !=
                                AreaCategory.realm_changearea)
                            {
                                // As above, one below LastAreaID is stored. For example,
                                // LastAreaID 30 sets currentAreaID to 29 before the map changes.
                                currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                                Timing.RunCoroutine(State_GotoNextAreaMap());
                            }
                            else
                            {
                                isFinish = true;
                            }
                        }
                        else
                        {
                            isFinish = true;
                        }

                        if (isFinish)
                        {
                            // Finishing clears both area ids and both realm selections so the
                            // player does not come back into this area.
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

                    break;
                // A BGM boss saves and advances only outside ranking mode. When no next area
                // exists, both ids become -1.
                case AreaCategory.boss_bgm:
                    //任務清除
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
                        // Unlike the other branches, Moveout follows Run and the tweens with no
                        // wait between them.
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
                    // The clear display runs in both modes, and home is loaded only after the flag
                    // drops.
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
                    // Debug areas advance with their own coroutine, which is not awaited.
                    Timing.RunCoroutine(State_DebugGotoNextAreaPos());
                    isShowMobDie = false;
                    break;
                default:
                    // An unhandled category only logs its value and releases the flag.
                    Debug.LogWarning($"areaCategory={areaCategory}");
                    isShowMobDie = false;
                    break;
            }

            // This runs after every switch branch that did not yield break. Branches that only
            // started a coroutine reach this save while that coroutine is still running.
            isShowMobDie = false;
            SeniaPlayerData.SaveToPlayerPrefs(true);
        }
        else
        {
            // This path runs when the quest is not cleared or a boss jump is pending. The <= test
            // relies on the enum order placing the categories up to boss first. For those, the
            // realm selection is cleared and isPause takes the result of the kill amount check.
            if (areaCategory <= AreaCategory.boss)
            {
                SeniaPlayerData.instance.SelectRealmIdx = -1;
                // 檢查是否達到領域殺怪金額
                isPause = realmFinder.CheckReachKillAmount();
            }

            DestroyCurrentBattleMob(); //怪物需在此被刪除

            // The same SkillEnd wait as in the clear path, with a limit of 10.
            if (dieType >= 0)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10)));
            }

            receivedAnimAtkEvent.Clear();
            // isShowMobDie is lowered before the next-phase guard, so a second death sequence is
            // no longer blocked at this point.
            isShowMobDie = false;
            // A next-phase coroutine is already running, so this one returns without starting
            // another.
            if (isShowNextPhaseMob)
            {
                Debug.LogError("State_ShowNextPhaseMob 不可重複1");
                yield break;
            }

            //角色升級
            if (SeniaPlayerData.instance.SP >= 9)
            {
                // With SP at 9 or more and the level-up tutorial not yet complete, the tutorial is
                // awaited before the next mob appears.
                if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP))
                {
                    yield return Timing.WaitUntilDone(
                        Timing.RunCoroutine(
                            TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
                }
            }

            // The flag is checked again because it can be set during the tutorial wait above.
            if (isShowNextPhaseMob)
            {
                Debug.LogError("State_ShowNextPhaseMob 不可重複2");
            }
            else
            {
                // The flag is set before the coroutine starts, so any later check already sees it.
                isShowNextPhaseMob = true;
                Timing.RunCoroutine(State_ShowNextPhaseMob());
            }
        }
    }
    #endregion
}
