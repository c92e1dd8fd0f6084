/*
 * Runs as a coroutine when the current battle mob dies or flees, and decides what the battle does
 * next. It first locks out attacks and waits for any in-flight skill, partner or fairy attack to
 * finish, each wait capped at 10 seconds. It then drops items, waits for the death animation and
 * runs any tutorials the drops trigger. If UpdateQuestCompleteState reports the area's quest done,
 * the area category picks an exit: the next position, the next map, an opening movie, a god-realm
 * or realm clear, or a quest-clear run-out that returns to the home-top scene. Otherwise it spawns
 * the next mob through State_ShowNextPhaseMob. It shares the flags isShowMobDie,
 * isShowingQuestClear and isShowNextPhaseMob with the rest of BattleScene, and it clears
 * isShowMobDie on each path that returns control to the battle.
 */
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public partial class BattleScene : MonoBehaviour
{
    /// <summary>
    /// Flee skips the drops, the RealmCounter event and the quest update, so a flee never completes
    /// a quest and always ends on the next-mob path. Only Kill sends BattleMobDie. The later
    /// `dieType &gt;= Kill` checks depend on the enum's declared order.
    /// </summary>
    private IEnumerator<float> State_ShowMobDie(float afterDelay, BattleMobDieType dieType)
    {
        // Attacks are blocked before any yield, so no new hit can land on a mob that is already
        // being resolved.
        canAttackMob = false;
        // The retire-boss and group-skill buttons are turned off for the whole sequence, and
        // nothing in this method turns them back on.
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, new object[]
	    {
            false
	    });
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, new object[]
	    {
            false
	    });
        if (dieType == BattleMobDieType.Kill)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, new object[]
	        {
                true
	        });
        }
        // This is a budget of 10 seconds of frame time. At 60 fps that is about 600 frames. When
        // it runs out, the loop logs an error and carries on rather than waiting forever on a flag
        // that never clears.
        float num = 10f;
        while (this.isSkillAttackMob || this.isPartnerAttackMob)
        {
            num -= UnityEngine.Time.deltaTime;
            if (num < 0f)
            {
                global::UnityEngine.Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }
            yield return MovementEffects.Timing.WaitForOneFrame;
        }
        // The budget is reset so the fairy wait gets its own 10 seconds, which makes the worst
        // case about 20 seconds in total before the drops.
        num = 10f;
        while (this.isFairyAttackMob)
        {
            num -= UnityEngine.Time.deltaTime;
            if (num < 0f)
            {
                global::UnityEngine.Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }
            yield return MovementEffects.Timing.WaitForOneFrame;
        }
        // The category is read once here from the entry for currentAreaID. Every later branch,
        // including the boss-jump check and the switch, depends on it.
        AreaCategory areaCategory = this.areaDicTable[this.currentAreaID].category;
        // It stays (0, 0) on a flee, so neither drop tutorial below can start.
        UnityEngine.Vector2 v = new global::UnityEngine.Vector2(0f, 0f);
        if (dieType != BattleMobDieType.Flee)
        {
            this.DropOutSp(false);
            // The returned vector is used only as two flags: a nonzero x starts the summon-partner
            // tutorial and a nonzero y starts the weapon-level-up tutorial after the death
            // animation.
            v = this.DropItemAndWeapon();
            // The ads chest drops only when dropAdsChest is set and the area is a minion area.
            if (this.dropAdsChest)
            {
                if (areaCategory == AreaCategory.minion)
                {
                    this.DropAdsChest();
                }
            }
            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter, new object[0]);
        }
        // The death animation event is awaited, with 15 passed as WaitAnimEvent's second argument,
        // before any tutorial or UI update runs.
        yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(this.WaitAnimEvent(BattleAnimEvent.MobDie, 15f), Segment.Update));
        // When both x and y are nonzero, the two tutorials run one after the other, each awaited
        // to completion.
        if (v.x != 0f)
        {
            yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER), Segment.Update));
        }
        if (v.y != 0f)
        {
            yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP), Segment.Update));
        }
        this.UpdateMobHpBar(false);
        bool bQuestComplete = false;
        // The quest state is updated only for deaths that are not flees, so bQuestComplete stays
        // false after a flee.
        if (dieType != BattleMobDieType.Flee)
        {
            bQuestComplete = this.UpdateQuestCompleteState();
        }
        // The map UI gets the area name and progress when a realm or god realm is selected, or
        // when the boss jump is not yet open. With no selection and CanJumpToBossArea already
        // true, the map is not refreshed.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1)
        {
	        EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[]
	        {
                this.areaDicTable[this.currentAreaID].areaname,
                this.GetQuestCompleteProgress()
	        });
        }
        else if (!SeniaPlayerData.instance.CanJumpToBossArea)
        {
	        EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[]
	        {
                this.areaDicTable[this.currentAreaID].areaname,
                this.GetQuestCompleteProgress()
	        });
        }
        // flag2 is true when the player can jump to the boss area from an ordinary area outside
        // ranking mode. In that case a completed quest does not end the area, and control falls
        // through to the next-mob path below.
        bool flag2 = (areaCategory != AreaCategory.realm_changearea) && (areaCategory != AreaCategory.boss_towertop) && (areaCategory != AreaCategory.boss_towertop) && RankingManager.instance.isActive == false && SeniaPlayerData.instance.CanJumpToBossArea;
        if (bQuestComplete && !flag2)
        {
            UnityEngine.Debug.Log("quest complete");
            // Every completed area is logged. Boss-type categories are also logged as a map.
            SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
            if (areaCategory == AreaCategory.boss_home || areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop || areaCategory == AreaCategory.boss_bgm)
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());

            // The mob is destroyed before the SkillEnd wait, so the skill animation finishes with
            // no target present.
            this.DestroyCurrentBattleMob();
            if (dieType >= BattleMobDieType.Kill)
            {
                yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(this.WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f), Segment.Update));
            }
            // Attack events received during this fight are dropped so they cannot be read by the
            // next one.
            this.receivedAnimAtkEvent.Clear();

            bool bShowDialogInCamera = false;
            // In boss_op and boss_towertop areas the dialog is shown through the battle cameras,
            // which are looked up by tag just before the dialog starts.
            if (areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop)
            {
                bShowDialogInCamera = true;
                listBattleCamera = global::UnityEngine.GameObject.FindGameObjectsWithTag("BattleCamera");
            }
            // The clear dialog is awaited in full before any tutorial or area transition begins.
            yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(this.State_ShowDialog(false, bShowDialogInCamera), Segment.Update));
            // Only the first tutorial still incomplete, in the order PROGRESS, GOD_REALM,
            // FREE_MOON_MOON, is considered.
            if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS))
            {
                yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS), Segment.Update));
            }
            else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM))
            {
                // In the god-realm tutorial area, the saved area moves forward by one and the
                // tutorial starts without being awaited. The coroutine then returns at once,
                // skipping the category switch and the final save.
                if (this.currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID)
                {
                    {
                        SeniaPlayerData.instance.CurrentAreaID++;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;

                        MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM), Segment.Update);
                        this.isShowMobDie = false;
                        yield break;
                    }
                }
            }
            else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON))
            {
                if (this.currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID)
                {
                    // The free-moon-moon tutorial is started without being awaited, and the
                    // category switch still runs in the same frame.
                    MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON), Segment.Update);
                }
            }
            // Each case starts the next state or finishes the quest-clear exit itself. Cases that
            // do not `yield break` fall through to the shared save after the switch.
            switch (areaCategory)
            {
                case AreaCategory.minion:
                case AreaCategory.boss:
                    {
                        // "下一個章節"是Boss關卡
                        if (this.areaDicTable.ContainsKey(this.currentAreaID + 1) && (this.areaDicTable[this.currentAreaID + 1].category == AreaCategory.boss_towertop || this.areaDicTable[this.currentAreaID + 1].category == AreaCategory.boss_bgm))
                        {
                            SeniaPlayerData.SaveToPlayerPrefs(true);
                            MovementEffects.Timing.RunCoroutine(this.State_GotoNextAreaMap(true, false), Segment.Update);

                            this.isShowMobDie = false;
                            yield break;
                        }

                        // The home-top setting is updated before the walk to the next position.
                        // isShowMobDie is cleared right after the start because
                        // State_GotoNextAreaPos runs without being awaited.
                        this.UpdateHometopSetting(this.currentAreaID, false);
                        MovementEffects.Timing.RunCoroutine(this.State_GotoNextAreaPos(), Segment.Update);

                        this.isShowMobDie = false;
                        break;
                    }
                case AreaCategory.boss_changearea:
                    {
                        // A map change records the current map as cleared, then loads the next map
                        // with both flags true.
                        SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                        this.UpdateHometopSetting(this.currentAreaID, false);

                        MovementEffects.Timing.RunCoroutine(this.State_GotoNextAreaMap(true, true), Segment.Update);

                        this.isShowMobDie = false;
                        break;
                    }
                case AreaCategory.boss_op:
                    // After the first clear, the area advances only when a next entry exists, and
                    // the scene returns home after one second. The first clear instead marks the
                    // prologue done, saves the map and opens the opening movie, with the back
                    // button blocked while it plays.
                    if (SeniaPlayerData.instance.isClearPrologue)
                    {
                        if (this.areaDicTable.ContainsKey(this.currentAreaID + 1))
                        {
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }

                        yield return MovementEffects.Timing.WaitForSeconds(1f);
                        this.ChangeToHomeTopScene();
                    }
                    else
                    {
                        SeniaPlayerData.instance.isClearPrologue = true;
                        SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                        this.UpdateHometopSetting(this.currentAreaID, false);

                        UIManager.instance.StopUseBackBtn = true;
                        UIManager.instance.OpenUI<MoviePlayerUI>("UI/ui_movieplayer", new UIManager.OpenComplete<MoviePlayerUI>(this.SetupOpeningMovie), UIManager.TransferEffect.NONE, false);
                    }
                    break;
                case AreaCategory.boss_home:
                    {
                        // In ranking mode the clear is not saved and the area does not advance,
                        // but the quest-clear run-out below still plays.
                        if (RankingManager.instance.isActive == false)
                        {
                            SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                            this.UpdateHometopSetting(this.currentAreaID, false);
                        }

                        if (this.areaDicTable.ContainsKey(this.currentAreaID + 1) && RankingManager.instance.isActive == false)
                        {
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }

                        // The flag is raised before the pause and the BattleShowQuestClear event.
                        // This method never lowers it, so the wait loop further down ends only
                        // when another routine clears it.
                        this.isShowingQuestClear = true;
                        yield return MovementEffects.Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[0]);
                        if (this.currentPartnerAnimController != null)
                        {
                            this.currentPartnerAnimController.Run(true);
                        }
                        this.characterControllerBase.PlayRun();
                        // Senia and the partner are tweened to local X 1440 over 2 seconds. The
                        // 4-second wait then lets both tweens finish.
                        LeanTween.moveLocalX(this.offsetSenia, 1440f, 2f);
                        LeanTween.moveLocalX(this.partnerOffset.gameObject, 1440f, 2f);
                        yield return MovementEffects.Timing.WaitForSeconds(4f);

                        if (this.currentPartnerAnimController != null)
                        {
                            // The partner is moved out and its controller reference is cleared, so
                            // later null checks skip it.
                            this.currentPartnerAnimController.Moveout(true);
                            this.currentPartnerAnimController = null;
                        }

                        while (this.isShowingQuestClear)
                        {
                            yield return MovementEffects.Timing.WaitForOneFrame;
                        }

                        yield return MovementEffects.Timing.WaitForSeconds(0.2f);

                        this.ChangeToHomeTopScene();
                        break;
                    }
                // Both categories share one handler with three exits: a god-realm clear, a realm
                // clear, and category-specific fallbacks for a completed quest with no realm
                // selected.
                case AreaCategory.boss_towertop:
                case AreaCategory.realm_changearea:
                    // A god-realm clear puts CurrentAreaID back to LastAreaID before saving. Only
                    // realm_changearea plays the run-out animation; boss_towertop goes straight to
                    // the wait.
                    if (bQuestComplete && SeniaPlayerData.instance.SelectGodRealmIdx != -1)
                    {
                        SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                        SeniaPlayerData.instance.SaveClearGodRealm();
                        SeniaAnalyticsManager.LogGodRealm("clear", SeniaPlayerData.instance.SelectGodRealmIdx.ToString());

                        this.isShowingQuestClear = true;
                        yield return MovementEffects.Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[0]);
                        if (areaCategory == AreaCategory.realm_changearea)
                        {
                            if (this.currentPartnerAnimController != null)
                            {
                                this.currentPartnerAnimController.Run(true);
                            }
                            this.characterControllerBase.PlayRun();
                            LeanTween.moveLocalX(this.offsetSenia, 1440f, 2f);
                            LeanTween.moveLocalX(this.partnerOffset.gameObject, 1440f, 2f);
                            yield return MovementEffects.Timing.WaitForSeconds(4f);

                            if (this.currentPartnerAnimController != null)
                            {
                                this.currentPartnerAnimController.Moveout(true);
                                this.currentPartnerAnimController = null;
                            }
                        }

                        while (this.isShowingQuestClear)
                        {
                            yield return MovementEffects.Timing.WaitForOneFrame;
                        }

                        yield return MovementEffects.Timing.WaitForSeconds(0.2f);
                        this.ChangeToHomeTopScene();
                    }
                    else
                    {
                        if (bQuestComplete && SeniaPlayerData.instance.SelectRealmIdx != -1)
                        {
                            this.realmFinder.isChallenge = false;
                            // currentAreaID is set one below the saved area so that currentAreaID
                            // + 2 is the area after it. For example, LastAreaID 50 gives
                            // currentAreaID 49 and a check on area 51.
                            this.currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                            // The realm id and its remaining time are removed at the same index,
                            // which keeps the two lists aligned. The selection is then reset to
                            // -1.
                            int index = SeniaPlayerData.instance.SelectRealmIdx;
                            SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[index].ToString());
                            SeniaPlayerData.instance.ListRealmId.RemoveAt(index);
                            SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(index);
                            SeniaPlayerData.instance.SelectRealmIdx = -1;

                            // 如果地圖通關，解鎖往[下個關卡(封魔牆)]的通道
                            if (SeniaPlayerData.instance.LastAreaProgress == 100 && this.areaDicTable.ContainsKey(this.currentAreaID + 2))
                            {
                                // Any of the five boss categories opens the jump. Any other
                                // category leaves CanJumpToBossArea as it was.
                                if (this.areaDicTable[this.currentAreaID + 2].category == AreaCategory.boss_changearea)
                                {
                                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                                }
                                else if (this.areaDicTable[this.currentAreaID + 2].category == AreaCategory.boss)
                                {
                                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                                }
                                else if (this.areaDicTable[this.currentAreaID + 2].category == AreaCategory.boss_home)
                                {
                                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                                }
                                else if (this.areaDicTable[this.currentAreaID + 2].category == AreaCategory.boss_towertop)
                                {
                                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                                }
                                else if (this.areaDicTable[this.currentAreaID + 2].category == AreaCategory.boss_bgm)
                                {
                                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                                }
                            }

                            MovementEffects.Timing.RunCoroutine(this.State_GotoNextAreaMap(true, true), Segment.Update);
                        }
                        else if (areaCategory == AreaCategory.boss_towertop && bQuestComplete && SeniaPlayerData.instance.CanJumpToBossArea == false)
                        {
                            SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                            this.UpdateHometopSetting(this.currentAreaID, true);

                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                            SeniaPlayerData.instance.UnlockPartner(713);

                            yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI(), Segment.Update));

                            yield return MovementEffects.Timing.WaitForSeconds(1f);
                            ChangeToHomeTopScene();
                        }
                        else if (areaCategory == AreaCategory.realm_changearea && bQuestComplete)
                        {
                            UnityEngine.Debug.LogWarning("紀錄異常");
                            bool changeToHome = false;
                            if (this.areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID))
                            {
                                if (this.areaDicTable[SeniaPlayerData.instance.LastAreaID].category == AreaCategory.realm_changearea)
                                {
                                    changeToHome = true;
                                }
                                else
                                {
                                    this.currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                                    MovementEffects.Timing.RunCoroutine(this.State_GotoNextAreaMap(true, true), Segment.Update);
                                }
                            }
                            else
                            {
                                changeToHome = true;
                            }
                            if (changeToHome)
                            {
                                SeniaPlayerData.instance.CurrentAreaID = -1;
                                SeniaPlayerData.instance.LastAreaID = -1;
                                SeniaPlayerData.instance.SelectRealmIdx = -1;
                                SeniaPlayerData.instance.SelectGodRealmIdx = -1;

                                this.isShowingQuestClear = true;
                                yield return MovementEffects.Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                                EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[0]);
                                if (this.currentPartnerAnimController != null)
                                {
                                    this.currentPartnerAnimController.Run(true);
                                }
                                this.characterControllerBase.PlayRun();
                                LeanTween.moveLocalX(this.offsetSenia, 1440f, 2f);
                                LeanTween.moveLocalX(this.partnerOffset.gameObject, 1440f, 2f);
                                yield return MovementEffects.Timing.WaitForSeconds(4f);

                                if (this.currentPartnerAnimController != null)
                                {
                                    this.currentPartnerAnimController.Moveout(true);
                                    this.currentPartnerAnimController = null;
                                }

                                while (this.isShowingQuestClear)
                                {
                                    yield return MovementEffects.Timing.WaitForOneFrame;
                                }

                                yield return MovementEffects.Timing.WaitForSeconds(0.2f);
                                this.ChangeToHomeTopScene();
                            }

                        }
                    }
                    break;
                case AreaCategory.boss_bgm:
                    // In ranking mode no clear is saved and the area ids are left alone. Otherwise
                    // the area advances, or both ids become -1 when no next entry exists.
                    if (RankingManager.instance.isActive == false)
                    {
                        SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                        this.UpdateHometopSetting(this.currentAreaID, false);

                        if (this.areaDicTable.ContainsKey(this.currentAreaID + 1))
                        {
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }
                        else
                        {
                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                        }

                        // Unlike the other cases, the run, tweens and move-out here are all issued
                        // in the same frame, with no wait between them.
                        if (this.currentPartnerAnimController != null)
                        {
                            this.currentPartnerAnimController.Run(true);
                        }
                        this.characterControllerBase.PlayRun();
                        LeanTween.moveLocalX(this.offsetSenia, 1440f, 2f);
                        LeanTween.moveLocalX(this.partnerOffset.gameObject, 1440f, 2f);

                        if (this.currentPartnerAnimController != null)
                        {
                            this.currentPartnerAnimController.Moveout(true);
                            this.currentPartnerAnimController = null;
                        }
                    }

                    // The quest-clear pause, event and wait run whether or not ranking mode is
                    // active.
                    this.isShowingQuestClear = true;
                    yield return MovementEffects.Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);

                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[0]);

                    while (this.isShowingQuestClear)
                    {
                        yield return MovementEffects.Timing.WaitForOneFrame;
                    }

                    yield return MovementEffects.Timing.WaitForSeconds(0.2f);

                    this.ChangeToHomeTopScene();
                    break;
                case AreaCategory.debug:
                    // The debug category walks on through State_DebugGotoNextAreaPos without any
                    // save or quest-clear display.
                    MovementEffects.Timing.RunCoroutine(this.State_DebugGotoNextAreaPos(), Segment.Update);
                    this.isShowMobDie = false;
                    break;
                default:
                    // Any category not listed above only logs its value. The shared save below
                    // still runs.
                    global::UnityEngine.Debug.LogWarning("areaCategory=" + areaCategory);
                    this.isShowMobDie = false;
                    break;
            }
            // Reached by every case that does not return early. It clears the flag a second time
            // for the cases that already did, then saves player data.
            this.isShowMobDie = false;
            SeniaPlayerData.SaveToPlayerPrefs(true);
            yield break;
        }
        // This relies on the enum order: the categories up to and including boss drop the realm
        // selection. isPause comes from realmFinder.CheckReachKillAmount.
        if (areaCategory <= AreaCategory.boss)
        {
            SeniaPlayerData.instance.SelectRealmIdx = -1;
            this.isPause = this.realmFinder.CheckReachKillAmount();
        }
        this.DestroyCurrentBattleMob();
        // The same SkillEnd wait and event clearing as the quest-clear path, so both paths leave
        // the scene in the same state before moving on.
        if (dieType >= BattleMobDieType.Kill)
        {
            yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(this.WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f), Segment.Update));
        }
        this.receivedAnimAtkEvent.Clear();
        // isShowMobDie is cleared before the next mob is queued, so the next death can start this
        // method again.
        this.isShowMobDie = false;
        // This guard prevents a second State_ShowNextPhaseMob from starting. It is checked again
        // after the tutorial because the flag can change while that coroutine yields.
        if (this.isShowNextPhaseMob)
        {
            global::UnityEngine.Debug.LogError("State_ShowNextPhaseMob 不可重複1");
        }
        else
        {
            // The character-level-up tutorial starts once SP reaches 9 or more (compared as a
            // long), but only until that tutorial has been completed.
            if ((long)SeniaPlayerData.instance.SP >= 9L && TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP) == false)
            {
                yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP), Segment.Update));
            }
            if (this.isShowNextPhaseMob)
            {
                global::UnityEngine.Debug.LogError("State_ShowNextPhaseMob 不可重複2");
            }
            else
            {
                // The flag is set before the coroutine starts so that any overlapping caller hits
                // the guard and logs instead of spawning a duplicate mob.
                this.isShowNextPhaseMob = true;
                MovementEffects.Timing.RunCoroutine(this.State_ShowNextPhaseMob(false), Segment.Update);
            }
        }
        yield break;
    }
}
