/*
 * Runs the sequence that follows a battle mob's death as a frame-stepped coroutine. It blocks the
 * retire and group-skill buttons, waits up to 10 seconds each for skill or partner attacks and
 * then fairy attacks to finish, drops rewards unless the mob fled, and waits for the death
 * animation and any tutorials those drops trigger. If the area quest is complete and not skipped,
 * a switch on the area category saves progress and starts the next position, the next map, a movie
 * or the home-top scene. Otherwise the mob is cleared and the next phase mob is started. Fields
 * shared with other code set the pace: isShowingQuestClear is polled until cleared elsewhere,
 * isShowNextPhaseMob blocks a second next-phase start, and isShowMobDie is reset on the way out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MovementEffects;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using DamageNumbersPro;
using Firebase.Database;
using Firebase.Analytics;

public partial class BattleScene : MonoBehaviour {

    /// <summary>
    /// A dieType of Normal also raises BattleMobDie, and Flee skips drops, the drop tutorials and
    /// the quest check. The float enumerator is driven by Timing.RunCoroutine, and each yielded
    /// value sets when the next step runs.
    /// </summary>
    private IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType) {
        // Cleared at once, before any of the waits below.
        canAttackMob = false;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, new object[] { false });
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, new object[] { false });
        if (dieType == BattleMobDieType.Normal) {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, new object[] { true });
        }

        // The budget is counted down by frame time, so at 60 fps it lasts about 600 frames. When
        // it runs out, an error is logged and the sequence goes on instead of waiting forever.
        float waitTime = 10f;
        while (isSkillAttackMob || isPartnerAttackMob) {
            waitTime -= Time.deltaTime;
            if (waitTime < 0f) {
                Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }

        // The budget is reset, so the fairy wait gets its own 10 seconds and both waits together
        // can take up to 20 seconds.
        waitTime = 10f;
        while (isFairyAttackMob) {
            waitTime -= Time.deltaTime;
            if (waitTime < 0f) {
                Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }

        // The category is read once and chooses every branch below. The indexer throws if
        // currentAreaID is not a key in areaDicTable.
        AreaCategory category = areaDicTable[currentAreaID].category;
        // Stays at zero on Flee, so neither drop tutorial can start for a mob that fled.
        Vector2 dropResult = new Vector2(0f, 0f);
        if (dieType != BattleMobDieType.Flee) {
            DropOutSp(false);
            // Each component of the result acts as a flag below: a nonzero x starts the
            // summon-partner tutorial and a nonzero y starts the weapon level-up tutorial.
            dropResult = DropItemAndWeapon();
            // The ads chest drops only in minion areas, and only when dropAdsChest is set.
            if (dropAdsChest && category == AreaCategory.minion) {
                DropAdsChest();
            }
            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter, new object[0]);
        }

        // Drops are issued before this wait, so they appear while the death animation plays.
        // WaitAnimEvent receives 15 seconds as its second argument.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.MobDie, 15f)));

        // Both tutorials may run, one after the other, and only after the death animation.
        if (dropResult.x != 0f) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }
        if (dropResult.y != 0f) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }

        UpdateMobHpBar(false);
        // On Flee this stays false, so a fleeing mob always takes the else branch and moves on to
        // the next phase mob.
        bool questComplete = false;
        if (dieType != BattleMobDieType.Flee) {
            questComplete = UpdateQuestCompleteState();
        }

        // Both branches send the same map update. It is sent while a realm or god realm is
        // selected, and otherwise only while CanJumpToBossArea is false.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1) {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[] { areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress() });
        } else if (!SeniaPlayerData.instance.CanJumpToBossArea) {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[] { areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress() });
        }

        // True only outside realm_changearea and boss_towertop, with no ranking active and
        // CanJumpToBossArea set. For example, a minion area where a boss jump is open skips the
        // quest-clear flow even when questComplete is true.
        bool skipQuestClear = category != AreaCategory.realm_changearea && category != AreaCategory.boss_towertop && category != AreaCategory.boss_towertop && !RankingManager.instance.isActive && SeniaPlayerData.instance.CanJumpToBossArea;

        if (questComplete && !skipQuestClear) {
            Debug.Log("quest complete");
            SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
            // The map is logged only for the boss categories named here, while the area is logged
            // on every completion.
            if (category == AreaCategory.boss_home || category == AreaCategory.boss_op || category == AreaCategory.boss_towertop || category == AreaCategory.boss_bgm) {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }

            // The mob is destroyed before the SkillEnd wait. The wait runs when dieType is not
            // negative, with 10 seconds passed to WaitAnimEvent.
            DestroyCurrentBattleMob();
            if (dieType >= 0) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            }
            // Emptied after the wait, so the next fight starts with no recorded attack-animation
            // events.
            receivedAnimAtkEvent.Clear();

            // Battle cameras are collected only for boss_op and boss_towertop, and the same flag
            // is passed to State_ShowDialog.
            bool findBattleCamera = category == AreaCategory.boss_op || category == AreaCategory.boss_towertop;
            if (findBattleCamera) {
                listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera");
            }
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog(false, findBattleCamera)));

            // The tutorials form a chain: PROGRESS comes first, GOD_REALM is considered only once
            // PROGRESS is done, and FREE_MOON_MOON only once both are done and only in its own
            // area.
            if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
            } else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM)) {
                // In the god-realm tutorial area, the area ID moves on by one and LastAreaID
                // follows it. The tutorial is started without waiting, and the coroutine returns
                // before the category switch and before the final save.
                if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID) {
                    SeniaPlayerData.instance.CurrentAreaID++;
                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
                    isShowMobDie = false;
                    yield break;
                }
            } else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON) && currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID) {
                // Started without waiting, so the category switch below still runs this frame.
                Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
            }

            Debug.Log("!$! 13432434324234 ---------" + category);
            switch (category) {
            case AreaCategory.minion:
            case AreaCategory.boss:
                // When the next area is boss_towertop or boss_bgm, progress is saved and the next
                // map is loaded instead of the next position in the current map.
                if (areaDicTable.ContainsKey(currentAreaID + 1)) {
                    AreaCategory nextCategory = areaDicTable[currentAreaID + 1].category;
                    if (nextCategory == AreaCategory.boss_towertop || nextCategory == AreaCategory.boss_bgm) {
                        SeniaPlayerData.SaveToPlayerPrefs(true);
                        Timing.RunCoroutine(State_GotoNextAreaMap(true, false));
                        isShowMobDie = false;
                        yield break;
                    }
                }
                // Otherwise play stays in the current map and moves to its next position. That
                // coroutine runs on its own and is not awaited.
                UpdateHometopSetting(currentAreaID, false);
                Timing.RunCoroutine(State_GotoNextAreaPos());
                isShowMobDie = false;
                break;

            // The cleared map ID is saved before State_GotoNextAreaMap is started.
            case AreaCategory.boss_changearea:
                SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                UpdateHometopSetting(currentAreaID, false);
                Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                isShowMobDie = false;
                break;

            case AreaCategory.boss_op:
                // After the prologue, the area ID moves on only when a next area exists, then the
                // home-top scene loads after one second. On the first clear, the prologue flag and
                // map are saved, the back button is blocked, and the movie player opens with
                // OnMoviePlayerUIOpened as its completion callback.
                if (SeniaPlayerData.instance.isClearPrologue) {
                    if (areaDicTable.ContainsKey(currentAreaID + 1)) {
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    }
                    yield return Timing.WaitForSeconds(1f);
                    ChangeToHomeTopScene();
                } else {
                    SeniaPlayerData.instance.isClearPrologue = true;
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting(currentAreaID, false);
                    UIManager.instance.StopUseBackBtn = true;
                    UIManager.instance.OpenUI<MoviePlayerUI>("UI/ui_movieplayer", new UIManager.OpenComplete<MoviePlayerUI>(OnMoviePlayerUIOpened), UIManager.TransferEffect.NONE, false);
                }
                break;

            // While a ranking is active, the cleared map is not saved and the area ID does not
            // advance, but the quest-clear run-off still plays.
            case AreaCategory.boss_home:
                if (!RankingManager.instance.isActive) {
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting(currentAreaID, false);
                }
                if (areaDicTable.ContainsKey(currentAreaID + 1) && !RankingManager.instance.isActive) {
                    SeniaPlayerData.instance.CurrentAreaID += 1;
                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                }
                // Set before the event is sent. The loop below waits, with no timeout, until other
                // code clears it.
                isShowingQuestClear = true;
                yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[0]);
                if (currentPartnerAnimController != null) {
                    currentPartnerAnimController.Run(true);
                }
                characterControllerBase.PlayRun();
                // Character and partner slide to local x 1440 over 2 seconds. The 4-second wait
                // lets the slide finish before the partner moves out.
                LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);
                yield return Timing.WaitForSeconds(4f);
                // The partner moves out and its reference is dropped, so later null checks skip
                // it.
                if (currentPartnerAnimController != null) {
                    currentPartnerAnimController.Moveout(true);
                    currentPartnerAnimController = null;
                }
                while (isShowingQuestClear) {
                    yield return Timing.WaitForOneFrame;
                }
                yield return Timing.WaitForSeconds(0.2f);
                ChangeToHomeTopScene();
                break;

            // The branches are tried in priority order: god realm selected, then realm selected,
            // then a boss_towertop final clear, then a realm_changearea fallback. When none match,
            // the case only breaks.
            case AreaCategory.boss_towertop:
            case AreaCategory.realm_changearea:
                if (questComplete && SeniaPlayerData.instance.SelectGodRealmIdx != -1) {
                    Debug.Log("!! 1111111111111111111============");
                    // The area ID is restored to the last story area before the god-realm clear is
                    // saved.
                    SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                    SeniaPlayerData.instance.SaveClearGodRealm();
                    SeniaAnalyticsManager.LogGodRealm("clear", SeniaPlayerData.instance.SelectGodRealmIdx.ToString());
                    isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[0]);
                    // Only realm_changearea plays the run-off animation. boss_towertop goes
                    // straight to waiting for the quest-clear display.
                    if (category == AreaCategory.realm_changearea) {
                        if (currentPartnerAnimController != null) {
                            currentPartnerAnimController.Run(true);
                        }
                        characterControllerBase.PlayRun();
                        LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                        LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);
                        yield return Timing.WaitForSeconds(4f);
                        if (currentPartnerAnimController != null) {
                            currentPartnerAnimController.Moveout(true);
                            currentPartnerAnimController = null;
                        }
                    }
                    while (isShowingQuestClear) {
                        yield return Timing.WaitForOneFrame;
                    }
                    yield return Timing.WaitForSeconds(0.2f);
                    ChangeToHomeTopScene();
                } else if (questComplete && SeniaPlayerData.instance.SelectRealmIdx != -1) {
                    Debug.Log("!! 22222222222222222============");
                    realmFinder.isChallenge = false;
                    // Set one below LastAreaID, so currentAreaID + 2 below is the area after
                    // LastAreaID. For example, LastAreaID 50 gives 49, and area 51 is checked.
                    currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                    int realmIdx = SeniaPlayerData.instance.SelectRealmIdx;
                    // The realm ID is read for logging before RemoveAt. Both lists lose the same
                    // index, which keeps them aligned, and the selection is then reset to -1.
                    SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[realmIdx].ToString());
                    SeniaPlayerData.instance.ListRealmId.RemoveAt(realmIdx);
                    SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(realmIdx);
                    SeniaPlayerData.instance.SelectRealmIdx = -1;
                    // When the last story area is at 100 progress and the area after it is any
                    // boss category, the boss jump is reopened.
                    if (SeniaPlayerData.instance.LastAreaProgress == 100 && areaDicTable.ContainsKey(currentAreaID + 2)) {
                        if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_changearea) {
                            SeniaPlayerData.instance.CanJumpToBossArea = true;
                        } else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss) {
                            SeniaPlayerData.instance.CanJumpToBossArea = true;
                        } else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_home) {
                            SeniaPlayerData.instance.CanJumpToBossArea = true;
                        } else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_towertop) {
                            SeniaPlayerData.instance.CanJumpToBossArea = true;
                        } else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_bgm) {
                            SeniaPlayerData.instance.CanJumpToBossArea = true;
                        }
                    }
                    Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                } else if (category == AreaCategory.boss_towertop && questComplete && !SeniaPlayerData.instance.CanJumpToBossArea) {
                    Debug.Log("!! 3333333============");
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    // The final tower clear saves the map, passes true to UpdateHometopSetting,
                    // and resets both area IDs to -1 before the loading UI and the home-top scene.
                    UpdateHometopSetting(currentAreaID, true);
                    SeniaPlayerData.instance.CurrentAreaID = -1;
                    SeniaPlayerData.instance.LastAreaID = -1;
                    SeniaPlayerData.instance.UnlockPartner(713);
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));
                    yield return Timing.WaitForSeconds(1f);
                    ChangeToHomeTopScene();
                } else if (category == AreaCategory.realm_changearea && questComplete) {
                    Debug.Log("!! 444444============");
                    Debug.LogWarning("紀錄異常");
                    // If LastAreaID points at an existing area that is not itself
                    // realm_changearea, play resumes from it. Otherwise the area IDs and both
                    // realm selections reset to -1, and the quest clear plays before the home-top
                    // scene.
                    bool resetArea = false;
                    if (areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID)) {
                        if (areaDicTable[SeniaPlayerData.instance.LastAreaID].category != AreaCategory.realm_changearea) {
                            currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                            Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                        } else {
                            resetArea = true;
                        }
                    } else {
                        resetArea = true;
                    }
                    if (resetArea) {
                        SeniaPlayerData.instance.CurrentAreaID = -1;
                        SeniaPlayerData.instance.LastAreaID = -1;
                        SeniaPlayerData.instance.SelectRealmIdx = -1;
                        SeniaPlayerData.instance.SelectGodRealmIdx = -1;
                        isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[0]);
                        if (category == AreaCategory.realm_changearea) {
                            if (currentPartnerAnimController != null) {
                                currentPartnerAnimController.Run(true);
                            }
                            characterControllerBase.PlayRun();
                            LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                            LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);
                            yield return Timing.WaitForSeconds(4f);
                            if (currentPartnerAnimController != null) {
                                currentPartnerAnimController.Moveout(true);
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
                break;

            case AreaCategory.boss_bgm:
                // While a ranking is active, saving, area movement and the run-off are all
                // skipped. When no next area exists, both IDs are set to -1.
                if (!RankingManager.instance.isActive) {
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting(currentAreaID, false);
                    if (areaDicTable.ContainsKey(currentAreaID + 1)) {
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    } else {
                        SeniaPlayerData.instance.CurrentAreaID = -1;
                        SeniaPlayerData.instance.LastAreaID = -1;
                    }
                    if (currentPartnerAnimController != null) {
                        currentPartnerAnimController.Run(true);
                    }
                    characterControllerBase.PlayRun();
                    LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                    LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);
                    // Unlike the other run-offs, there is no 4-second wait here, so Moveout is
                    // called right after the slide starts.
                    if (currentPartnerAnimController != null) {
                        currentPartnerAnimController.Moveout(true);
                        currentPartnerAnimController = null;
                    }
                }
                // This wait runs even in ranking mode, so every boss_bgm path shows the quest
                // clear before the home-top scene.
                isShowingQuestClear = true;
                yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[0]);
                while (isShowingQuestClear) {
                    yield return Timing.WaitForOneFrame;
                }
                yield return Timing.WaitForSeconds(0.2f);
                ChangeToHomeTopScene();
                break;

            case AreaCategory.debug:
                Timing.RunCoroutine(State_DebugGotoNextAreaPos());
                isShowMobDie = false;
                break;

            default:
                Debug.LogWarning("areaCategory=" + category);
                isShowMobDie = false;
                break;
            }

            // Reached after each case that breaks. The early returns above skip this save.
            isShowMobDie = false;
            SeniaPlayerData.SaveToPlayerPrefs(true);
        } else {
            // Only minion and boss areas clear the realm selection and take the pause state from
            // CheckReachKillAmount.
            if (category == AreaCategory.minion || category == AreaCategory.boss) {
                SeniaPlayerData.instance.SelectRealmIdx = -1;
                isPause = realmFinder.CheckReachKillAmount();
            }

            DestroyCurrentBattleMob();
            // Same cleanup as on the completion path: destroy the mob, wait for SkillEnd when
            // dieType is not negative, and clear recorded attack events.
            if (dieType >= 0) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            }
            receivedAnimAtkEvent.Clear();
            // Reset before the tutorial wait below, so the death sequence counts as finished while
            // the tutorial runs.
            isShowMobDie = false;

            // Checked both before and after the tutorial wait, since other code may start the next
            // phase during that yield.
            if (isShowNextPhaseMob) {
                Debug.LogError("State_ShowNextPhaseMob 不可重複1");
                yield break;
            }

            // The character level-up tutorial starts once SP reaches 9 and is awaited before the
            // next phase mob.
            if (SeniaPlayerData.instance.SP >= 9 && !TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
            }

            if (isShowNextPhaseMob) {
                Debug.LogError("State_ShowNextPhaseMob 不可重複2");
            } else {
                // The flag is set before the start, so any later check refuses a second next-phase
                // run. That coroutine is not awaited.
                isShowNextPhaseMob = true;
                Timing.RunCoroutine(State_ShowNextPhaseMob(false));
            }
        }
    }
}
