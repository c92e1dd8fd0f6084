/*
 * Runs the sequence that follows a battle mob's death or flight, as a MEC coroutine on the
 * BattleScene partial class. It locks out further attacks and menu buttons, waits (with timeouts)
 * for skill, partner and fairy attacks to finish, drops loot unless the mob fled, waits for the
 * death animation and runs any tutorials the drops unlocked. It then takes one of two routes. If
 * the area's quest is complete and the area counts as a stopping point, it saves progress and
 * moves to the next area, the next map or the home scene according to the area category. Otherwise
 * it spawns the next phase mob. On every exit it clears isShowMobDie, and isShowNextPhaseMob stops
 * a second next-phase coroutine from starting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using DG.Tweening;
using UI;

public partial class BattleScene : MonoBehaviour
{
    /// <summary>
    /// dieType picks the flow. Flee skips drops and quest progress, and values at or above Skill
    /// also wait for the SkillEnd animation event before moving on.
    /// </summary>
    private IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType)
    {
        Debug.Log("!$! BattleScene State_ShowMobDie =========================");

        // Cleared first so no new hit lands on the mob while the sequence runs.
        canAttackMob = false;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, new object[]
        {
            false
        });
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, new object[]
        {
            false
        });

        // Only a flee announces BattleMobDie here, with true as its argument. Other die types send
        // no such event from this method.
        if (dieType == BattleMobDieType.Flee)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, new object[] { true });
        }

        // Each wait loop gets its own 10 second budget. At 60 fps, deltaTime is about 0.0167, so
        // the loop gives up after about 600 frames, logs an error and carries on instead of
        // hanging the sequence.
        float timeout = 10f;
        while (isSkillAttackMob || isPartnerAttackMob)
        {
            timeout -= Time.deltaTime;
            if (timeout < 0f)
            {
                Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }

            yield return Timing.WaitForOneFrame;
        }

        // Fairy attacks are waited on only after skill and partner attacks end or time out, so the
        // longest possible wait is about 20 seconds.
        timeout = 10f;
        while (isFairyAttackMob)
        {
            timeout -= Time.deltaTime;
            if (timeout < 0f)
            {
                Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }

            yield return Timing.WaitForOneFrame;
        }

        // Read once here, so later steps that change the current area ids still branch on the area
        // that was just fought.
        AreaCategory category = areaDicTable[currentAreaID].category;
        // Stays zero on a flee. Otherwise DropItemAndWeapon fills it: a non-zero x later starts
        // the SUMMON_PARTNER tutorial and a non-zero y starts WEAPON_LV_UP.
        Vector2 vector = new Vector2(0f, 0f);
        if (dieType != BattleMobDieType.Flee)
        {
            DropOutSp(false);
            vector = DropItemAndWeapon();
            // The ads chest is dropped only in minion areas, and only when the dropAdsChest flag
            // is set.
            if (dropAdsChest && category == AreaCategory.minion)
            {
                DropAdsChest();
            }
            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter, new object[] { });
        }

        // Blocks until the MobDie animation event arrives or 15 seconds pass, so the tutorials and
        // the HP bar change come after the death animation.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.MobDie, 15f)));
        if (vector.x != 0f)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }

        if (vector.y != 0f)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }

        UpdateMobHpBar(false);

        bool isQuestComplete = false;
        // A fled mob never counts toward the quest, so isQuestComplete stays false and only the
        // next-phase route at the end is possible.
        if (dieType != BattleMobDieType.Flee)
        {
            isQuestComplete = UpdateQuestCompleteState();
        }

        // The map label is refreshed whenever a realm or god realm is selected, or when the player
        // cannot yet jump to the boss area. The only case that skips it is a normal area with
        // CanJumpToBossArea set.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 ||
           SeniaPlayerData.instance.SelectGodRealmIdx != -1)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[]
            {
                areaDicTable[currentAreaID].areaname,
                GetQuestCompleteProgress()
            });
        }
        else if (!SeniaPlayerData.instance.CanJumpToBossArea)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, new object[]
            {
                areaDicTable[currentAreaID].areaname,
                GetQuestCompleteProgress()
            });
        }

        bool isQuestOk = true;
        // True only for an area outside realm_changearea and boss_towertop, with ranking inactive
        // and a boss jump available. The quest-complete route below needs this to be false.
        isQuestOk = (category != AreaCategory.realm_changearea &&
                     category != AreaCategory.boss_towertop &&
                     category != AreaCategory.boss_towertop &&
                     RankingManager.instance.isActive == false &&
                     SeniaPlayerData.instance.CanJumpToBossArea == true);
        // Example: a minion area whose quest just completed, with ranking inactive and
        // CanJumpToBossArea true, gives isQuestOk true. It skips this block and spawns the next
        // phase mob. The same kill in a boss_towertop area always enters the block.
        if (isQuestComplete && !isQuestOk)
        {
            Debug.Log("quest complete");
            SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
            // Map-level analytics are logged only for boss categories that end a map. Area
            // analytics were logged just above for every completed quest.
            if (category == AreaCategory.boss_home ||
                category == AreaCategory.boss_op ||
                category == AreaCategory.boss_towertop ||
                category == AreaCategory.boss_bgm)
            {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }

            // The mob is removed before any skill-end wait or dialog, so nothing below can target
            // it.
            DestroyCurrentBattleMob();
            if (dieType >= BattleMobDieType.Skill)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            }

            // Clears attack animation events gathered during this fight, so they do not carry over
            // into the next area or scene.
            receivedAnimAtkEvent.Clear();
            // The battle camera objects are gathered by tag only for boss_op and boss_towertop.
            // The same flag is then passed to the dialog.
            bool isTowerTopBoss = category == AreaCategory.boss_op || category == AreaCategory.boss_towertop;
            if (isTowerTopBoss)
            {
                listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera");
            }

            // The dialog has to finish before any tutorial or area move begins.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog(false, isTowerTopBoss)));
            // Only the first incomplete tutorial in the chain PROGRESS, GOD_REALM, FREE_MOON_MOON
            // is considered on each clear.
            if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS))
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
            }
            else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM))
            {
                // In the configured tutorial realm area, the player is moved one area ahead and
                // the GOD_REALM tutorial takes over. The method exits here without the category
                // switch and without the save at the end of this block.
                if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID)
                {
                    SeniaPlayerData.instance.CurrentAreaID++;
                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
                    isShowMobDie = false;
                    yield break;
                }
            }
            else if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON) &&
                     currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID)
            {
                Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
            }

            // Every case clears isShowMobDie before leaving. Cases that end in break also reach
            // the save after the switch.
            switch (category)
            {
                case AreaCategory.minion:
                case AreaCategory.boss:
                {
                    // Example: clearing area 20 when area 21 is boss_towertop or boss_bgm saves at
                    // once and loads a new map through State_GotoNextAreaMap(true, false). Any
                    // other next area, or none at all, goes on to the next position on the same
                    // map.
                    if (areaDicTable.ContainsKey(currentAreaID + 1))
                    {
                        AreaCategory nextCategory = areaDicTable[currentAreaID + 1].category;
                        if (nextCategory == AreaCategory.boss_towertop ||
                            nextCategory == AreaCategory.boss_bgm)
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
                }
                // A boss_changearea clear records the map as cleared before the map change starts,
                // so the record does not depend on that coroutine finishing.
                case AreaCategory.boss_changearea:
                {
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting(currentAreaID, false);
                    Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                    isShowMobDie = false;
                    break;
                }
                case AreaCategory.boss_op:
                {
                    // Once the prologue is cleared, beating this boss again only advances the area
                    // id (if a next area exists) and returns home after one second.
                    if (SeniaPlayerData.instance.isClearPrologue)
                    {
                        if (areaDicTable.ContainsKey(currentAreaID + 1))
                        {
                            SeniaPlayerData.instance.CurrentAreaID++;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }

                        yield return Timing.WaitForSeconds(1f);
                        ChangeToHomeTopScene();
                        isShowMobDie = false;
                        break;
                    }
                    // First clear: the prologue flag and the map clear are recorded before the
                    // movie, and the back button stays blocked until the zero transfer callback
                    // runs.
                    SeniaPlayerData.instance.isClearPrologue = true;
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting(currentAreaID, false);
                    UIManager.instance.StopUseBackBtn = true;
                    UIManager.instance.OpenUI<MoviePlayerUI>("UI/ui_movieplayer", delegate (MoviePlayerUI ui)
                    {
                        // The callbacks chain in order: UI opened, then the zero transfer, then
                        // the video. The partner unlock and the return home happen only after
                        // playback ends.
                        SceneManager.instance.StartTransferZero(delegate ()
                        {
                            UIManager.instance.StopUseBackBtn = false;
                            ui.PlayVideoSenia(delegate ()
                            {
                                SeniaPlayerData.instance.isStartLogin = true;
                                SeniaPlayerData.instance.UnlockPartner(713);
                                ChangeToHomeTopScene();
                            });
                        });
                    },
                    UIManager.TransferEffect.NONE, false);

                    isShowMobDie = false;
                    break;
                }
                case AreaCategory.boss_home:
                {
                    // While ranking is active, neither the map clear nor the area advance is
                    // recorded.
                    if (RankingManager.instance.isActive == false)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID, false);
                    }

                    if (areaDicTable.ContainsKey(currentAreaID + 1) && RankingManager.instance.isActive == false)
                    {
                        SeniaPlayerData.instance.CurrentAreaID++;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    }

                    // This method sets the flag but never clears it, so the wait loop below ends
                    // only once it turns false during the wait.
                    isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[] { });
                    if (currentPartnerAnimController != null)
                    {
                        currentPartnerAnimController.Run(true);
                    }

                    characterControllerBase.PlayRun();
                    // Both characters tween to local X 1440 over 2 seconds, and the 4 second wait
                    // gives them time to finish before the partner leaves.
                    LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                    LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);
                    yield return Timing.WaitForSeconds(4f);
                    if (currentPartnerAnimController != null)
                    {
                        currentPartnerAnimController.Moveout(true);
                        currentPartnerAnimController = null;
                    }

                    while (isShowingQuestClear)
                    {
                        yield return Timing.WaitForOneFrame;
                    }

                    yield return Timing.WaitForSeconds(0.2f);
                    ChangeToHomeTopScene();
                    isShowMobDie = false;
                    break;
                }
                case AreaCategory.boss_towertop:
                case AreaCategory.realm_changearea:
                {
                    // A god realm clear restores CurrentAreaID from LastAreaID before saving,
                    // returning the player to the area they were in before entering the realm.
                    if (isQuestComplete && SeniaPlayerData.instance.SelectGodRealmIdx != -1) // GodRealm
                    {
                        SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                        SeniaPlayerData.instance.SaveClearGodRealm();
                        SeniaAnalyticsManager.LogGodRealm("clear", SeniaPlayerData.instance.SelectGodRealmIdx.ToString());
                        isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[] { });
                        if (category == AreaCategory.realm_changearea)
                        {
                            if (currentPartnerAnimController != null)
                            {
                                currentPartnerAnimController.Run(true);
                            }

                            characterControllerBase.PlayRun();
                            LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                            LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);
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
                    }
                    else if (isQuestComplete && SeniaPlayerData.instance.SelectRealmIdx != -1)
                    {
                        realmFinder.isChallenge = false;
                        // Set one below LastAreaID so that State_GotoNextAreaMap works from the
                        // area before the one recorded. Example: LastAreaID 50 gives currentAreaID
                        // 49, and the check below looks at area 51.
                        currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                        int idx = SeniaPlayerData.instance.SelectRealmIdx;
                        SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[idx].ToString());
                        // The realm id and its remaining time are removed at the same index, which
                        // keeps the two lists aligned.
                        SeniaPlayerData.instance.ListRealmId.RemoveAt(idx);
                        SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(idx);
                        SeniaPlayerData.instance.SelectRealmIdx = -1;
                        // A boss jump is enabled only when the recorded area is at 100 progress
                        // and the area after it is one of five boss categories. Any other category
                        // leaves CanJumpToBossArea as it was.
                        if (SeniaPlayerData.instance.LastAreaProgress == 100 && areaDicTable.ContainsKey(currentAreaID + 2))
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

                        Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                    }
                    else
                    {
                        // The final tower-top clear records the map, resets both area ids to -1
                        // and shows the opening/ending loading UI before returning home.
                        if (category == AreaCategory.boss_towertop &&
                            isQuestComplete &&
                            !SeniaPlayerData.instance.CanJumpToBossArea)
                        {
                            SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                            UpdateHometopSetting(currentAreaID, true);
                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                            SeniaPlayerData.instance.UnlockPartner(713);
                            yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));
                            yield return Timing.WaitForSeconds(1f);
                            ChangeToHomeTopScene();
                        }
                        else
                        {
                            // A realm_changearea clear with no realm or god realm selected lands
                            // here. The code recovers from LastAreaID if it points to a usable
                            // area.
                            if (category == AreaCategory.realm_changearea &&
                                isQuestComplete)
                            {
                                Debug.LogWarning("紀錄異常");
                                bool tpAreaError = false;
                                // Recovery works only when LastAreaID exists in the table and is
                                // not itself a realm_changearea. Otherwise every selection and
                                // area id is reset and the player is sent home.
                                if (areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID))
                                {
                                    if (areaDicTable[SeniaPlayerData.instance.LastAreaID].category !=
                                        AreaCategory.realm_changearea)
                                    {
                                        currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                                        Timing.RunCoroutine(State_GotoNextAreaMap(true, true));
                                    }
                                    else
                                    {
                                        tpAreaError = true;
                                    }
                                }
                                else
                                {
                                    tpAreaError = true;
                                }

                                if (tpAreaError)
                                {
                                    SeniaPlayerData.instance.CurrentAreaID = -1;
                                    SeniaPlayerData.instance.LastAreaID = -1;
                                    SeniaPlayerData.instance.SelectRealmIdx = -1;
                                    SeniaPlayerData.instance.SelectGodRealmIdx = -1;
                                    isShowingQuestClear = true;
                                    yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                                    EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear, new object[] { });
                                    if (category == AreaCategory.realm_changearea)
                                    {
                                        if (currentPartnerAnimController != null)
                                        {
                                            currentPartnerAnimController.Run(true);
                                        }

                                        characterControllerBase.PlayRun();
                                        LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                                        LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);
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
                                }
                            }
                        }
                    }

                    isShowMobDie = false;
                    break;
                }
                case AreaCategory.boss_bgm:
                {
                    // During ranking, the map is not recorded and the characters do not run out.
                    // The quest clear screen is still shown and the scene still goes home.
                    if (!RankingManager.instance.isActive)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID, false);
                        if (areaDicTable.ContainsKey(currentAreaID + 1))
                        {
                            SeniaPlayerData.instance.CurrentAreaID++;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }
                        else
                        {
                            // With no next area in the table, both ids become -1 instead of
                            // pointing past the end.
                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                        }

                        if (currentPartnerAnimController != null)
                        {
                            currentPartnerAnimController.Run(true);
                        }

                        characterControllerBase.PlayRun();
                        LeanTween.moveLocalX(offsetSenia, 1440f, 2f);
                        LeanTween.moveLocalX(partnerOffset.gameObject, 1440f, 2f);
                        // Here Moveout follows the run tweens at once, with no 4 second wait as in
                        // the other cases.
                        if (currentPartnerAnimController != null)
                        {
                            currentPartnerAnimController.Moveout(true);
                            currentPartnerAnimController = null;
                        }
                    }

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
                }
                // Debug areas advance through a separate position coroutine and skip the scene
                // changes above.
                case AreaCategory.debug:
                {
                    Timing.RunCoroutine(State_DebugGotoNextAreaPos());
                    isShowMobDie = false;
                    break;
                }
                // An unhandled category is only logged. The progress save below still runs.
                default:
                {
                    Debug.LogWarning("areaCategory=" + category);
                    isShowMobDie = false;
                    break;
                }
            }

            // Every switch case that ends in break saves player prefs here. The early exits above
            // skip this.
            isShowMobDie = false;
            SeniaPlayerData.SaveToPlayerPrefs(true);
            yield break;
        }

        // This relies on the enum order: only categories declared up to boss clear the realm
        // selection and pause once the realm finder reports that the kill amount has been reached.
        if (category <= AreaCategory.boss)
        {
            SeniaPlayerData.instance.SelectRealmIdx = -1;
            isPause = realmFinder.CheckReachKillAmount();
        }
        
        // Next-phase route: reached when the quest is not complete, the mob fled, or isQuestOk is
        // true.
        DestroyCurrentBattleMob();
        if (dieType >= BattleMobDieType.Skill)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
        }

        receivedAnimAtkEvent.Clear();
        // Cleared before the next-phase checks, so another death sequence may start while the
        // CHARACTER_LV_UP tutorial below is running.
        isShowMobDie = false;
        // Checked both before and after the tutorial wait, because that wait can last many frames.
        if (isShowNextPhaseMob)
        {
            Debug.LogError("State_ShowNextPhaseMob 不可重複1");
            yield break;
        }

        // The level-up tutorial starts once SP is at least 9 and the tutorial is incomplete. The
        // next phase mob waits for it to finish.
        if (SeniaPlayerData.instance.SP >= 9L && TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP) == false)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
        }

        if (isShowNextPhaseMob)
        {
            Debug.LogError("State_ShowNextPhaseMob 不可重複2");
        }
        else
        {
            // Set before the coroutine starts, so a later check finds it already set and no
            // duplicate is launched.
            isShowNextPhaseMob = true;
            Timing.RunCoroutine(State_ShowNextPhaseMob(false));
        }

        yield break;
    }
}
