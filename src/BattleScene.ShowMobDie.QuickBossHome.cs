/*
 * Runs the aftermath of a battle mob's death as an MEC coroutine. It first stops further attacks
 * and waits, with time limits, for skill, partner and fairy attacks to finish. Unless the mob
 * fled, it drops rewards, then waits for the death animation, runs reward tutorials and refreshes
 * quest progress and the map UI. When the quest is complete and blockJump holds, it branches on
 * the area category to advance the area, change map or return to the home top scene. Otherwise it
 * destroys the mob and starts State_ShowNextPhaseMob. It coordinates with other coroutines through
 * SeniaPlayerData and the isShowMobDie, isShowingQuestClear and isShowNextPhaseMob flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MovementEffects;

public partial class BattleScene : MonoBehaviour {
    /// <summary>
    /// dieType decides the branches: Flee skips drops and quest progress, Skill also sends
    /// BattleMobDie, and non-negative values wait for the SkillEnd animation event.
    /// </summary>
    private IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType) {
        // Cleared first so no further hits land on the dying mob while the sequence below runs.
        this.canAttackMob = false;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, new object[] { false });
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, new object[] { false });
        // Both sides are cast to int, so this compares the enum's underlying values.
        if ((int)dieType == (int)BattleMobDieType.Skill) {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, new object[] { 
                true
            });
        }
        // Each frame subtracts Time.deltaTime from a 10 second budget. At 60 fps that is about 600
        // frames before it logs an error and carries on anyway. The fairy loop below gets its own
        // fresh 10 seconds, so the two waits together can take up to about 20 seconds.
        float waitTime = 10f;
        for (;;) {
            if (this.isSkillAttackMob || this.isPartnerAttackMob) {
                waitTime -= Time.deltaTime;
                if (waitTime < 0f) {
                    Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                    break;
                }
                yield return Timing.WaitForOneFrame;
                continue;
            }
            break;
        }
        waitTime = 10f;
        for (;;) {
            if (this.isFairyAttackMob) {
                waitTime -= Time.deltaTime;
                if (waitTime < 0f) {
                    Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                    break;
                }
                yield return Timing.WaitForOneFrame;
                continue;
            }
            break;
        }
        // A currentAreaID missing from areaDicTable throws KeyNotFoundException here, before any
        // reward is dropped.
        AreaCategory areaCategory = this.areaDicTable[this.currentAreaID].category;
        // Stays (0, 0) on Flee, so neither drop tutorial below can start for a fled mob.
        Vector2 itemDropCount = new Vector2(0, 0);
        if (dieType != BattleMobDieType.Flee) {
            this.DropOutSp(false);
            itemDropCount = this.DropItemAndWeapon();
            // The ads chest drops only in minion areas and only when dropAdsChest is set.
            if (this.dropAdsChest == true && areaCategory == AreaCategory.minion) {
                this.DropAdsChest();
            }
            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter, new object[] { });
        }
        // Drop tutorials and the HP bar update wait until the MobDie animation event arrives.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.WaitAnimEvent(BattleAnimEvent.MobDie, 15)));
        // A non-zero x starts the partner summon tutorial and a non-zero y starts the weapon
        // level-up tutorial. When both are set, they run one after the other.
        if (itemDropCount.x != 0) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }
        if (itemDropCount.y != 0) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }
        this.UpdateMobHpBar(false);
        // A fled mob never counts toward quest completion.
        bool isQuestComplete = false;
        if (dieType != BattleMobDieType.Flee) {
            isQuestComplete = this.UpdateQuestCompleteState();
        }
        // The map UI refreshes in a realm or god realm, or whenever CanJumpToBossArea is false. It
        // is skipped only outside realms when jumping to the boss area is allowed.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1) {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[] { this.areaDicTable[this.currentAreaID].areaname, this.GetQuestCompleteProgress() });
        } else if (SeniaPlayerData.instance.CanJumpToBossArea == false) {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[] { this.areaDicTable[this.currentAreaID].areaname, this.GetQuestCompleteProgress() });
        }
        // Gates the quest-complete branch. It is true in realm_changearea or boss_towertop areas,
        // while ranking is active, or when CanJumpToBossArea is false.
        bool blockJump = (areaCategory == AreaCategory.realm_changearea) || (areaCategory == AreaCategory.boss_towertop) || (areaCategory == AreaCategory.boss_towertop) || (RankingManager.instance.isActive == true) || (SeniaPlayerData.instance.CanJumpToBossArea == false);
        if (isQuestComplete == true && blockJump) {
            Debug.Log("quest complete");
            SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
            if (areaCategory == AreaCategory.boss_home || areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop || areaCategory == AreaCategory.boss_bgm) {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }
            // Same teardown as the normal path at the end, done here before the dialog so the mob
            // is gone when it shows.
            this.DestroyCurrentBattleMob();
            if ((int)dieType >= 0) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.WaitAnimEvent(BattleAnimEvent.SkillEnd, 10)));
            }
            this.receivedAnimAtkEvent.Clear();
            // For boss_op and boss_towertop, the BattleCamera-tagged objects are collected before
            // the dialog, and the flag is passed on to State_ShowDialog.
            bool getBossCameraAtTheBeginning = areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop;
            if (getBossCameraAtTheBeginning) {
                this.listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera");
            }
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.State_ShowDialog(false, getBossCameraAtTheBeginning)));
            // Tutorial order: PROGRESS first. After that, GOD_REALM if the current area is its
            // tutorial area, then FREE_MOON_MOON.
            if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS) == false) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
            } else {
                if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM) == false) {
                    if (this.currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID) {
                        // Advances the saved area by one, starts the GOD_REALM tutorial without
                        // waiting, and leaves early. This exit skips the area switch and the
                        // SaveToPlayerPrefs call at the end.
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
                        this.isShowMobDie = false;
                        yield break;
                    }
                } else {
                    if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON) == false) {
                        if (this.currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID) {
                            // Started without waiting, so the category handling below runs while
                            // this tutorial plays.
                            Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
                        }
                    }
                }
            }
            Debug.Log("!$! 13432434324234 ---------" + areaCategory);
            switch (areaCategory) {
                case AreaCategory.minion:
                case AreaCategory.boss:
                    // Example: when currentAreaID is 20 and area 21 is boss_towertop or boss_bgm,
                    // progress is saved and a map change starts. Otherwise the character moves to
                    // the next position in the same map.
                    if (this.areaDicTable.ContainsKey(this.currentAreaID + 1)) {
                        AreaCategory nextAreaCategory = this.areaDicTable[this.currentAreaID + 1].category;
                        if (nextAreaCategory == AreaCategory.boss_towertop || nextAreaCategory == AreaCategory.boss_bgm) {
                            SeniaPlayerData.SaveToPlayerPrefs(true);
                            Timing.RunCoroutine(this.State_GotoNextAreaMap(true, false));
                            this.isShowMobDie = false;
                            yield break;
                        }
                    }
                    // Reached when the next area is missing or is not one of those two categories.
                    this.UpdateHometopSetting(this.currentAreaID, false);
                    Timing.RunCoroutine(this.State_GotoNextAreaPos());
                    this.isShowMobDie = false;
                    break;
                // Records the cleared map before moving on to the next map.
                case AreaCategory.boss_changearea:
                    SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                    this.UpdateHometopSetting(this.currentAreaID, false);
                    Timing.RunCoroutine(this.State_GotoNextAreaMap(true, true));
                    this.isShowMobDie = false;
                    break;
                case AreaCategory.boss_op:
                    // On later clears, the area advances if a next one exists, then after one
                    // second the scene returns home. On the first clear, the prologue is marked
                    // done, back is blocked and the movie player opens with SetupOpeningMovie as
                    // its callback.
                    if (SeniaPlayerData.instance.isClearPrologue == true) {
                        if (this.areaDicTable.ContainsKey(this.currentAreaID + 1)) {
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }
                        yield return Timing.WaitForSeconds(1f);
                        this.ChangeToHomeTopScene();
                    } else {
                        SeniaPlayerData.instance.isClearPrologue = true;
                        SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                        this.UpdateHometopSetting(this.currentAreaID, false);
                        UIManager.instance.StopUseBackBtn = true;
                        UIManager.instance.OpenUI("UI/ui_movieplayer", new UIManager.OpenComplete<MoviePlayerUI>(this.SetupOpeningMovie), UIManager.TransferEffect.NONE, false);
                    }
                    break;
                case AreaCategory.boss_home:
                    // While ranking is active, the map is not saved and the area does not advance,
                    // but the scene still returns home after 0.1 seconds.
                    if (RankingManager.instance.isActive == false) {
                        SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                        this.UpdateHometopSetting(this.currentAreaID, false);
                    }
                    if (this.areaDicTable.ContainsKey(this.currentAreaID + 1) && !RankingManager.instance.isActive) {
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    }
                    this.isShowingQuestClear = false;
                    yield return Timing.WaitForSeconds(0.1f);
                    this.ChangeToHomeTopScene();
                    break;
                case AreaCategory.boss_towertop:
                case AreaCategory.realm_changearea:
                    // Checked in order: a god realm returns home, then a normal realm resumes the
                    // main map, then a boss_towertop finish goes to the ending flow, and otherwise
                    // realm_changearea falls back to the last area.
                    if (isQuestComplete && SeniaPlayerData.instance.SelectGodRealmIdx != -1) {
                        Debug.Log("!! 1111111111111111111============");
                        this.ChangeToHomeTopScene();
                        break;
                    }
                    if (isQuestComplete && SeniaPlayerData.instance.SelectRealmIdx != -1) {
                        Debug.Log("!! 22222222222222222============");
                        this.realmFinder.isChallenge = false;
                        // Set one below LastAreaID, so currentAreaID + 2 is the area after
                        // LastAreaID. Example: with LastAreaID 30, currentAreaID becomes 29 and
                        // area 31 is checked.
                        this.currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                        int realmIdx = SeniaPlayerData.instance.SelectRealmIdx;
                        SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[realmIdx].ToString());
                        // Both lists are removed at the same index to keep the realm IDs and
                        // remaining times paired.
                        SeniaPlayerData.instance.ListRealmId.RemoveAt(realmIdx);
                        SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(realmIdx);
                        SeniaPlayerData.instance.SelectRealmIdx = -1;
                        // Jumping is allowed only when the last area is at 100 progress and the
                        // area after it is one of the five boss categories listed.
                        if (SeniaPlayerData.instance.LastAreaProgress == 100 && this.areaDicTable.ContainsKey(this.currentAreaID + 2)) {
                            if (this.areaDicTable[this.currentAreaID + 2].category == AreaCategory.boss_changearea) {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            } else if (this.areaDicTable[this.currentAreaID + 2].category == AreaCategory.boss) {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            } else if (this.areaDicTable[this.currentAreaID + 2].category == AreaCategory.boss_home) {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            } else if (this.areaDicTable[this.currentAreaID + 2].category == AreaCategory.boss_towertop) {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            } else if (this.areaDicTable[this.currentAreaID + 2].category == AreaCategory.boss_bgm) {
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                        }
                        Timing.RunCoroutine(this.State_GotoNextAreaMap(true, true));
                        break;
                    }
                    // A boss_towertop finish with jumping not allowed saves the map, resets both
                    // area IDs to -1, unlocks a partner and shows the loading UI before going
                    // home.
                    if (areaCategory == AreaCategory.boss_towertop &
                        isQuestComplete && SeniaPlayerData.instance.CanJumpToBossArea == false) {
                        Debug.Log("!! 3333333============");
                        SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                        this.UpdateHometopSetting(this.currentAreaID, true);
                        SeniaPlayerData.instance.CurrentAreaID = -1;
                        SeniaPlayerData.instance.LastAreaID = -1;
                        SeniaPlayerData.instance.UnlockPartner(713);
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));
                        yield return Timing.WaitForSeconds(1f);
                        this.ChangeToHomeTopScene();
                    } else {
                        // With no realm index selected, play resumes at LastAreaID unless that
                        // area is missing or is itself a realm_changearea. In those cases every
                        // area and realm selection is reset and the quest clear sequence plays.
                        if (areaCategory == AreaCategory.realm_changearea & isQuestComplete) {
                            Debug.Log("!! 444444============");
                            Debug.LogWarning("紀錄異常");
                            bool needGoHome = false;
                            if (this.areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID)) {
                                if (this.areaDicTable[SeniaPlayerData.instance.LastAreaID].category != AreaCategory.realm_changearea) {
                                    this.currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                                    Timing.RunCoroutine(this.State_GotoNextAreaMap(true, true));
                                } else {
                                    needGoHome = true;
                                }
                            } else {
                                needGoHome = true;
                            }
                            if (needGoHome == true) {
                                SeniaPlayerData.instance.CurrentAreaID = -1;
                                SeniaPlayerData.instance.LastAreaID = -1;
                                SeniaPlayerData.instance.SelectRealmIdx = -1;
                                SeniaPlayerData.instance.SelectGodRealmIdx = -1;
                                this.isShowingQuestClear = true;
                                // After QuestClearPauseTime, the quest clear event is sent, and
                                // the loop below then waits with no time limit for other code to
                                // clear isShowingQuestClear.
                                yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                                EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[] { });
                                if (areaCategory == AreaCategory.realm_changearea) {
                                    if (this.currentPartnerAnimController != null) {
                                        this.currentPartnerAnimController.Run(true);
                                    }
                                    this.characterControllerBase.PlayRun();
                                    // Both offsets tween to local x 1440 over 2 seconds. The 4
                                    // second wait lets the tween finish before the partner moves
                                    // out.
                                    LeanTween.moveLocalX(this.offsetSenia, 1440f, 2f);
                                    LeanTween.moveLocalX(this.partnerOffset.gameObject, 1440f, 2f);
                                    yield return Timing.WaitForSeconds(4f);
                                    if (this.currentPartnerAnimController != null) {
                                        this.currentPartnerAnimController.Moveout(true);
                                        this.currentPartnerAnimController = null;
                                    }
                                }
                                while (this.isShowingQuestClear == true) {
                                    yield return Timing.WaitForOneFrame;
                                }
                                yield return Timing.WaitForSeconds(0.2f);
                                this.ChangeToHomeTopScene();
                            }
                        }
                    }
                    break;
                case AreaCategory.boss_bgm:
                    // Outside ranking, the map is saved and the area advances, or both IDs are
                    // reset to -1 when no next area exists. Here the partner's Moveout is called
                    // right after the tween starts, with no wait.
                    if (RankingManager.instance.isActive == false) {
                        SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                        this.UpdateHometopSetting(this.currentAreaID, false);
                        if (this.areaDicTable.ContainsKey(this.currentAreaID + 1)) {
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        } else {
                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                        }
                        if (this.currentPartnerAnimController != null) {
                            this.currentPartnerAnimController.Run(true);
                        }
                        this.characterControllerBase.PlayRun();
                        LeanTween.moveLocalX(this.offsetSenia, 1440f, 2f);
                        LeanTween.moveLocalX(this.partnerOffset.gameObject, 1440f, 2f);
                        if (this.currentPartnerAnimController != null) {
                            this.currentPartnerAnimController.Moveout(true);
                            this.currentPartnerAnimController = null;
                        }
                    }
                    // The quest clear sequence runs even in ranking mode, and it always ends with
                    // a return to the home top scene.
                    this.isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[] { });
                    while (this.isShowingQuestClear == true) {
                        yield return Timing.WaitForOneFrame;
                    }
                    yield return Timing.WaitForSeconds(0.2f);
                    this.ChangeToHomeTopScene();
                    break;
                case AreaCategory.debug:
                    Timing.RunCoroutine(this.State_DebugGotoNextAreaPos());
                    this.isShowMobDie = false;
                    break;
                default:
                    Debug.LogWarning("areaCategory=" + areaCategory);
                    this.isShowMobDie = false;
                    break;
            }
            // Reached after every case that breaks, so the flag is cleared and progress saved.
            // Cases that exit with yield break skip this, apart from the map-change exit, which
            // saves on its own.
            this.isShowMobDie = false;
            SeniaPlayerData.SaveToPlayerPrefs(true);
            yield break;
        } else if (areaCategory <= AreaCategory.boss) {
            SeniaPlayerData.instance.SelectRealmIdx = -1;
            this.isPause = this.realmFinder.CheckReachKillAmount();
        }
        this.DestroyCurrentBattleMob();
        // Waits for the skill animation to end so the next mob does not appear in the middle of
        // the animation.
        if ((int)dieType >= 0) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.WaitAnimEvent(BattleAnimEvent.SkillEnd, 10)));
        }
        this.receivedAnimAtkEvent.Clear();
        // Cleared before the next-phase check, so the death sequence counts as finished even when
        // that check exits early.
        this.isShowMobDie = false;
        // Checked both before and after the CHARACTER_LV_UP tutorial wait, since another
        // State_ShowNextPhaseMob may start during that wait. Only one may run at a time.
        if (this.isShowNextPhaseMob) {
            Debug.LogError("State_ShowNextPhaseMob 不可重複1");
            yield break;
        }
        // With SP at 9 or more and the tutorial not yet completed, the level-up tutorial runs
        // before the next mob appears.
        if (SeniaPlayerData.instance.SP >= 9 && TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP) == false) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
        }
        if (this.isShowNextPhaseMob) {
            Debug.LogError("State_ShowNextPhaseMob 不可重複2");
        } else {
            this.isShowNextPhaseMob = true;
            Timing.RunCoroutine(this.State_ShowNextPhaseMob(false));
        }
        yield break;
    }
}
