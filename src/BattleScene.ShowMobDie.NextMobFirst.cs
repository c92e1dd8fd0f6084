/*
 * Plays out a monster's death and then decides where the battle goes next, as a Timing coroutine.
 * It locks out attacks and two menu buttons, then waits for skill, partner and fairy attacks to
 * finish, with a time cap on each wait. Unless the monster fled, it hands out drops. It then waits
 * for the death animation and for any tutorial that the drops unlocked, and refreshes the HP bar,
 * quest progress and map. If the quest is not complete, or a boss jump is pending, it queues the
 * next phase monster and stops; otherwise a switch on the area category picks the next position,
 * next map, a movie or the home top scene. State is shared through flags such as isShowMobDie,
 * isShowNextPhaseMob and isShowingQuestClear, and through SeniaPlayerData's area and realm fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;


public class BattleScene : MonoBehaviour
{
    IEnumerator<float> State_ShowMobDie (BattleMobDieType dieType) {
        // Nothing in this method sets this back to true, and it does not re-enable the two buttons
        // disabled below.
        canAttackMob = false;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, false);
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, false);
        // Only Defeat sends BattleMobDie; Flee and any other die type skip it.
        if (dieType == BattleMobDieType.Defeat) {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, true);
        }

        // Time budget in seconds, reduced by deltaTime each frame. If a flag stays stuck, the loop
        // logs an error after about 10 seconds and the death sequence carries on instead of
        // hanging.
        float myTimeLimit = 10;
        while (isSkillAttackMob || isPartnerAttackMob) {
            myTimeLimit -= Time.deltaTime;
            if(myTimeLimit < 0) {
                Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }

        // Reset so the fairy wait gets its own full 10 seconds, whatever the skill and partner
        // wait used. In the worst case the two waits add up to about 20 seconds.
        myTimeLimit = 10;
        while (isFairyAttackMob) {
            myTimeLimit -= Time.deltaTime;
            if(myTimeLimit < 0) {
                Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }

        // Looked up once and reused for drops, quest routing and the final switch. An area ID
        // missing from areaDicTable throws KeyNotFoundException here.
        AreaCategory areaCategory = areaDicTable[currentAreaID].category;
        // Stays (0,0) when the monster fled, so neither tutorial below starts. From
        // DropItemAndWeapon, a non-zero x starts the summon-partner tutorial and a non-zero y
        // starts the weapon level-up tutorial.
        Vector2 newTavern = new Vector2(0f, 0f);
        if (dieType != BattleMobDieType.Flee) {
            DropOutSp();
            newTavern = DropItemAndWeapon();
            // The ads chest drops only in minion areas, and only while dropAdsChest is set.
            if (dropAdsChest && areaCategory == AreaCategory.minion) {
                DropAdsChest();
            }

            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter);
        }

        // Waits for the MobDie animation event, passing 15f, before tutorials and UI refresh, so
        // these come after the death animation.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.MobDie, 15f)));

        if (newTavern.x != 0f){
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }
        
        if(newTavern.y != 0f) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }

        UpdateMobHpBar(false);
        // Stays false on Flee, so a fled monster always takes the next-phase branch below.
        bool isCompleteQuest = false;
        if (dieType != BattleMobDieType.Flee) {
            isCompleteQuest = UpdateQuestCompleteState();
        }

        // With a realm or god realm selected, the map label is always refreshed; in normal areas
        // it is skipped while a boss jump is pending.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1) {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
        } else {
            if (!SeniaPlayerData.instance.CanJumpToBossArea) {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
            }
        }

        // True only outside realm-change and tower-top areas, with no ranking event active and
        // CanJumpToBossArea set. When true, even a completed quest is handled like an unfinished
        // one.
        bool canJumpToBoss = areaCategory != AreaCategory.realm_changearea && areaCategory != AreaCategory.boss_towertop && areaCategory != AreaCategory.boss_towertop && !RankingManager.instance.isActive && SeniaPlayerData.instance.CanJumpToBossArea;
        // Example: a minion area with its quest complete and CanJumpToBossArea false takes this
        // branch and reaches the category switch. The same area with CanJumpToBossArea true takes
        // the else branch and shows the next phase monster.
        if (isCompleteQuest && !canJumpToBoss) {
            Debug.Log("quest complete");
            SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
            // LogMap is recorded in addition to LogArea only for these four boss categories.
            if (areaCategory == AreaCategory.boss_home || areaCategory == AreaCategory.boss_op ||
                areaCategory == AreaCategory.boss_towertop || areaCategory == AreaCategory.boss_bgm) {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }

            DestroyCurrentBattleMob();
            // The SkillEnd wait runs only for die types whose integer value is zero or more;
            // negative die types skip it.
            if ((int)dieType >= 0) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            }
            // Cleared on both branches after the SkillEnd wait, so the next encounter starts with
            // no leftover events.
            receivedAnimAtkEvent.Clear();

            // Only prologue and tower-top bosses pass true to State_ShowDialog. Only they refresh
            // listBattleCamera, with every object tagged BattleCamera, just before the dialog.
            bool isClearPlotBoss = areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop;
            if (isClearPlotBoss) {
                listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera");
            }
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog(false, isClearPlotBoss)));

            // Tutorials are checked in the order PROGRESS, GOD_REALM, FREE_MOON_MOON, and only the
            // first incomplete one is considered. PROGRESS is awaited before the switch runs.
            if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS) == false) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
            } else {
                if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM) == false) {
                    if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID ) {
                        // Both area IDs move ahead before the tutorial starts. The method then
                        // returns without the category switch or the final save.
                        SeniaPlayerData.instance.CurrentAreaID ++;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
                        isShowMobDie = false;
                        yield break;
                    }
                } else {
                    if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON) == false) {
                        if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID) {
                            // Not awaited, so this tutorial runs alongside the category handling
                            // below.
                            Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
                        }
                    }
                }
            }
        } else {
            // Only minion and boss areas clear the realm selection and let realmFinder's
            // kill-amount check set isPause.
            if (areaCategory == AreaCategory.minion || areaCategory == AreaCategory.boss) {
                SeniaPlayerData.instance.SelectRealmIdx = -1;
                isPause = realmFinder.CheckReachKillAmount();
            }

            DestroyCurrentBattleMob();
            if ((int)dieType >= 0) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            }
            receivedAnimAtkEvent.Clear();
            // Cleared before the checks and the tutorial wait, so the death state has ended even
            // if the method exits at either duplicate check.
            isShowMobDie = false;

            // Prevents State_ShowNextPhaseMob from starting twice: if a next-phase run is already
            // flagged, this logs an error and exits.
            if (isShowNextPhaseMob) {
                Debug.LogError("State_ShowNextPhaseMob 不可重複1");
                yield break;
            }

            // The character level-up tutorial is awaited once SP is 9 or more and that tutorial is
            // not yet complete.
            if (SeniaPlayerData.instance.SP >= 9 && TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP) == false) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
            }

            // Checked again after the possible tutorial wait. Otherwise the flag is set before the
            // coroutine is launched, so any later call sees it at once.
            if (isShowNextPhaseMob) {
                Debug.LogError("State_ShowNextPhaseMob 不可重複2");
            } else {
                isShowNextPhaseMob = true;
                Timing.RunCoroutine(State_ShowNextPhaseMob(false));
            }
            // Leaves without the area switch and without the final save to player prefs.
            yield break;
        }

        GGManager.Log("areaCategory:"+areaCategory);
        // Only a completed quest with no pending boss jump reaches this switch.
        switch (areaCategory) {
            case AreaCategory.minion: // minion
            case AreaCategory.boss: { // boss
                // Example: if area currentAreaID+1 is a tower-top or bgm boss, progress is saved
                // and the whole map changes. Otherwise, including when the next ID is missing from
                // the table, the player moves to the next position in the same map.
                if (areaDicTable.ContainsKey(currentAreaID + 1)) {
                    AreaCategory nextAreaCtg = areaDicTable[currentAreaID + 1].category;
                    if (nextAreaCtg == AreaCategory.boss_towertop || nextAreaCtg == AreaCategory.boss_bgm) {
                        SeniaPlayerData.SaveToPlayerPrefs(true);
                        Timing.RunCoroutine(State_GotoNextAreaMap());
                        isShowMobDie = false;
                        yield break;
                    }
                }
                UpdateHometopSetting(this.currentAreaID);
                Timing.RunCoroutine(State_GotoNextAreaPos());
                isShowMobDie = false;
                break;
            }
            // The map is stored as cleared by its mapid before the next map loads, with true
            // passed for both parameters.
            case AreaCategory.boss_changearea: { // to next map
                SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                UpdateHometopSetting(this.currentAreaID);
                Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                isShowMobDie = false;
                break;
            }
            case AreaCategory.boss_op: {
                // The first clear of the prologue boss sets isClearPrologue, saves the map and
                // plays the opening movie with the back button blocked. Later clears advance the
                // area ID when a next area exists and return home after one second.
                if (SeniaPlayerData.instance.isClearPrologue) {
                    if (areaDicTable.ContainsKey(currentAreaID + 1)) {
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    }
                    yield return Timing.WaitForSeconds(1.0f);
                    ChangeToHomeTopScene();
                } else {
                    SeniaPlayerData.instance.isClearPrologue = true;
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting(this.currentAreaID);
                    UIManager.instance.StopUseBackBtn = true;
                    UIManager.instance.OpenUI<MoviePlayerUI>("UI/ui_movieplayer", SetupOpeningMovie, UIManager.TransferEffect.NONE, false);
                }
                break;
            }
            case AreaCategory.boss_home: {
                // During an active ranking event the map is not saved as cleared and the area ID
                // does not advance, but the quest clear and run-off still play.
                if (!RankingManager.instance.isActive) {
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting(this.currentAreaID);
                }

                if (areaDicTable.ContainsKey(currentAreaID + 1) && !RankingManager.instance.isActive) {
                    SeniaPlayerData.instance.CurrentAreaID += 1;
                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                }

                // Set before the event is sent. The loop below waits until it turns false again,
                // which nothing in this method does, so the scene change waits on whatever handles
                // the quest clear display.
                isShowingQuestClear = true;
                yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                if (currentPartnerAnimController != null) {
                    currentPartnerAnimController.Run();
                }
                characterControllerBase.PlayRun();
                // Character and partner tween to local x 1440 over 2 seconds, and the 4-second
                // wait lets the tween finish before the partner moves out.
                LeanTween.moveLocalX(offsetSenia, 1440f, 2);
                LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2);
                yield return Timing.WaitForSeconds(4f);

                if (currentPartnerAnimController != null) {
                    currentPartnerAnimController.Moveout();
                    currentPartnerAnimController = null;
                }

                while (isShowingQuestClear) {
                    yield return Timing.WaitForOneFrame;
                }
                yield return Timing.WaitForSeconds(0.2f);
                ChangeToHomeTopScene();
                break;
            }
            case AreaCategory.boss_towertop:
            case AreaCategory.realm_changearea: {
                // Always true here, because only the completed-quest branch reaches the switch.
                // The checks below choose between god realm, realm, final tower top and a
                // fallback.
                if (isCompleteQuest) {
                    if (SeniaPlayerData.instance.SelectGodRealmIdx != -1) {
                        // Clearing a god realm restores the area the player came from before the
                        // clear is saved.
                        SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                        SeniaPlayerData.instance.SaveClearGodRealm();
                        SeniaAnalyticsManager.LogGodRealm("clear", SeniaPlayerData.instance.SelectGodRealmIdx.ToString());

                        isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                        if (areaCategory == AreaCategory.realm_changearea) {
                            if (currentPartnerAnimController != null) {
                                currentPartnerAnimController.Run();
                            }
                            characterControllerBase.PlayRun();
                            LeanTween.moveLocalX(offsetSenia, 1440f, 2);
                            LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2);
                            yield return Timing.WaitForSeconds(4f);

                            if (currentPartnerAnimController != null) {
                                currentPartnerAnimController.Moveout();
                                currentPartnerAnimController = null;
                            }
                        }

                        // On a realm-change god realm this comes after 4 s of run-off; on a tower
                        // top it follows the pause directly. No BattleShowQuestClear event is sent
                        // on this path.
                        yield return Timing.WaitForSeconds(1.2f);
                        ChangeToHomeTopScene();
                    }
                    else {
                        if (SeniaPlayerData.instance.SelectRealmIdx != -1) {
                            realmFinder.isChallenge = false;
                            // Set one below LastAreaID before State_GotoNextAreaMap runs; for
                            // example, LastAreaID 40 gives currentAreaID 39.
                            currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                            int selectIdx = SeniaPlayerData.instance.SelectRealmIdx;
                            SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[selectIdx].ToString());

                            // Both lists are indexed by selectIdx, so removing that index from
                            // each keeps realm IDs and remaining times aligned. The ID is logged
                            // before it is removed.
                            SeniaPlayerData.instance.ListRealmId.RemoveAt(selectIdx);
                            SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(selectIdx);
                            SeniaPlayerData.instance.SelectRealmIdx = -1;

                            // With currentAreaID one below LastAreaID, currentAreaID+2 is the area
                            // after LastAreaID. If the last area reached 100 progress and that
                            // area is any of these five boss categories, a boss jump is enabled.
                            // Example: LastAreaID 40 checks area 41.
                            if (SeniaPlayerData.instance.LastAreaProgress == 100 && areaDicTable.ContainsKey(currentAreaID+2)) {
                                if (areaDicTable[currentAreaID+2].category == AreaCategory.boss_changearea) {
                                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                                }
                                else if (areaDicTable[currentAreaID+2].category == AreaCategory.boss) {
                                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                                }
                                else if (areaDicTable[currentAreaID+2].category == AreaCategory.boss_home) {
                                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                                }
                                else if (areaDicTable[currentAreaID+2].category == AreaCategory.boss_towertop) {
                                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                                }
                                else if (areaDicTable[currentAreaID+2].category == AreaCategory.boss_bgm) {
                                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                                }
                            }
                            Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                            // This break and the one below only leave the switch, so the final
                            // save still runs.
                            break;
                        }
                        else if (areaCategory == AreaCategory.boss_towertop && isCompleteQuest && SeniaPlayerData.instance.CanJumpToBossArea == false) {
                            SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                            UpdateHometopSetting(this.currentAreaID, true);
                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;

                            SeniaPlayerData.instance.UnlockPartner(713);
                            yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));
                            yield return Timing.WaitForSeconds(1f);
                            ChangeToHomeTopScene();
                            break;
                        }

                        // Fallback for a realm-change area cleared with neither realm selected. If
                        // LastAreaID exists and is not itself a realm change, play resumes there;
                        // otherwise all area and realm selections reset to -1 and the player
                        // returns home after the quest clear.
                        if (areaCategory == AreaCategory.realm_changearea && isCompleteQuest) {
                            Debug.LogWarning("紀錄異常");
                            bool isReset = false;
                            if (areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID)) {
                                if (areaDicTable[SeniaPlayerData.instance.LastAreaID].category != AreaCategory.realm_changearea) {
                                    currentAreaID = SeniaPlayerData.instance.LastAreaID -1;
                                    Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                                }
                                else {
                                    isReset = true;
                                }
                            }
                            else {
                                isReset = true;
                            }

                            if (isReset) {
                                SeniaPlayerData.instance.CurrentAreaID = -1;
                                SeniaPlayerData.instance.LastAreaID = -1;
                                SeniaPlayerData.instance.SelectRealmIdx = -1;
                                SeniaPlayerData.instance.SelectGodRealmIdx = -1;

                                isShowingQuestClear = true;
                                yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                                EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                                if (areaCategory == AreaCategory.realm_changearea) {
                                    if (currentPartnerAnimController != null) {
                                        currentPartnerAnimController.Run();
                                    }
                                    characterControllerBase.PlayRun();
                                    LeanTween.moveLocalX(offsetSenia, 1440f, 2);
                                    LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2);
                                    yield return Timing.WaitForSeconds(4f);

                                    if (currentPartnerAnimController != null) {
                                        currentPartnerAnimController.Moveout();
                                        currentPartnerAnimController = null;
                                    }
                                }

                                while (isShowingQuestClear) {
                                    yield return Timing.WaitForOneFrame;
                                }

                                yield return Timing.WaitForSeconds(0.2f);
                                ChangeToHomeTopScene();
                            }
                        }
                    }
                }
                break;
            }
            case AreaCategory.boss_bgm: {
                // Outside ranking events, the clear is saved and the area advances, or both IDs
                // become -1 when no next area exists. The run-off tween starts, but the partner is
                // moved out at once without the 4-second wait.
                if (!RankingManager.instance.isActive) {
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting(this.currentAreaID);

                    if (areaDicTable.ContainsKey(currentAreaID + 1)) {
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;

                    } else {
                        SeniaPlayerData.instance.CurrentAreaID = -1;
                        SeniaPlayerData.instance.LastAreaID = -1;
                    }

                    if (currentPartnerAnimController != null) {
                        currentPartnerAnimController.Run();
                    }
                    characterControllerBase.PlayRun();
                    LeanTween.moveLocalX(offsetSenia, 1440f, 2);
                    LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2);

                    if (currentPartnerAnimController != null) {
                        currentPartnerAnimController.Moveout();
                        currentPartnerAnimController = null;
                    }
                }

                // Runs during ranking events too, so every bgm boss clear ends at the home top
                // scene.
                isShowingQuestClear = true;
                yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);

                while (isShowingQuestClear) {
                    yield return Timing.WaitForOneFrame;
                }
                yield return Timing.WaitForSeconds(0.2f);
                ChangeToHomeTopScene();
                
                break;
            }
            case AreaCategory.debug: {
                Timing.RunCoroutine(State_DebugGotoNextAreaPos());
                isShowMobDie = false;
                break;
            }
            // Unknown categories only log and clear the flag, then fall through to the save.
            default: {
                Debug.LogWarning("areaCategory="+areaCategory);
                isShowMobDie = false;
                break;
            }
        }
       

        // Reached after every switch case. Cases that launched a next-area coroutine already
        // cleared this, while the home-bound cases clear it here after their waits.
        isShowMobDie = false;
        SeniaPlayerData.SaveToPlayerPrefs(true);
        yield break;
    }
}
