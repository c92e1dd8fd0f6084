/*
 * Runs the sequence that follows a battle mob's death or flight, as a MEC coroutine driven by
 * Timing. It first shuts off attacking and two menu buttons, then waits for skill, partner and
 * fairy attacks to finish. Unless the mob fled, it drops loot and SP. After the death animation
 * event it runs any unlocked tutorials and refreshes the HP bar and map. If the quest completed
 * outside the boss-jump state, a switch on the area category picks the next area, map or home
 * scene. Otherwise the mob is destroyed and State_ShowNextPhaseMob starts. Along the way it
 * changes the isShowMobDie, isShowNextPhaseMob and isShowingQuestClear flags, currentAreaID, and
 * the area, realm and prologue fields of the SeniaPlayerData singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DevionGames.UIWidgets;
using CodeStage.AntiCheat.Genuine.Encryption;
using CodeStage.AntiCheat.Examples;
using UnityEngine.EventSystems;
using MovementEffects;
using DG.Tweening;
using UnityEngine.Advertisements;
using Facebook.Unity;

public partial class BattleScene : MonoBehaviour
{
    /// <summary>
    /// Returns IEnumerator&lt;float&gt; so it can be started with Timing.RunCoroutine. Each yield
    /// of Timing.WaitForOneFrame suspends it for one frame, and each WaitUntilDone holds it until
    /// the inner coroutine ends.
    /// </summary>
    private IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType)
    {
        // Attacking and the retire-boss and group-skill buttons are switched off before any
        // waiting, so they stay disabled for the whole death sequence.
        this.canAttackMob = false;
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, false);
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableGroupSkillButton, false);
        // BattleMobDie is sent only for a kill. A flee, or any other die type, reaches the rest of
        // the sequence without it.
        if (dieType == BattleMobDieType.Killed)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobDie, true);
        }

        // Ten seconds of budget, reduced by Time.deltaTime each frame; at 60 fps that is about 600
        // frames. If a flag is still set when the budget runs out, an error is logged and the
        // sequence goes on anyway, so a flag that never clears cannot stall it.
        float timeout = 10;
        while (this.isSkillAttackMob || this.isPartnerAttackMob)
        {
            timeout -= Time.deltaTime;
            if (timeout < 0)
            {
                Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }
        // The budget is reset, so the fairy wait gets its own ten seconds. In the worst case about
        // twenty seconds pass before the death animation wait.
        timeout = 10;
        while (this.isFairyAttackMob)
        {
            timeout -= Time.deltaTime;
            if (timeout < 0)
            {
                Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }
            yield return Timing.WaitForOneFrame;
        }

        // The indexer assumes currentAreaID is present in areaDicTable. The category read here
        // drives the ads chest, the boss-area test and the switch below.
        AreaCategory areaCategory = this.areaDicTable[this.currentAreaID].category;
        // Used as a pair of flags. A nonzero x starts the summon-partner tutorial and a nonzero y
        // starts the weapon level-up tutorial. On a flee it stays (0,0), so neither tutorial runs.
        Vector2 receiveItemAndWeaponLv = new Vector2(0f, 0f);
        // A fleeing mob gives no SP, no item or weapon drop, no ads chest and no realm counter
        // event.
        if (dieType != BattleMobDieType.Flee)
        {
            this.DropOutSp(false);
            receiveItemAndWeaponLv = this.DropItemAndWeapon();
            // The ads chest drops only when the dropAdsChest flag is set and the fight is in a
            // realm_changearea.
            if (this.dropAdsChest && areaCategory == AreaCategory.realm_changearea)
            {
                this.DropAdsChest();
            }
            EventManager.instance.SendEvent(EventManager.EventID.RealmCounter);
        }

        // The tutorials and the HP bar update run only after WaitAnimEvent for the MobDie event
        // has finished.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.WaitAnimEvent(BattleAnimEvent.MobDie, 15)));
        // The two tutorials run one after the other, each awaited, with summon-partner before
        // weapon level-up.
        if (receiveItemAndWeaponLv.x != 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }
        if (receiveItemAndWeaponLv.y != 0)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }

        //mob hp bar updata 到mob die的時候,如果算到剩下的hp有回升的話,
        //會因為先update mob hp bar而不顯示mob die
        this.UpdateMobHpBar(false);

        // Stays false on a flee, so a fleeing mob always takes the else branch at the end and
        // moves to the next phase.
        bool ret_questComplete = false;
        if (dieType != BattleMobDieType.Flee)
        {
            ret_questComplete = this.UpdateQuestCompleteState();

        }

        // The map is refreshed whenever a realm or god realm is selected. Otherwise it is
        // refreshed only while CanJumpToBossArea is false. Example: no realm selected and
        // CanJumpToBossArea true sends no map update.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, this.areaDicTable[this.currentAreaID].areaname, this.GetQuestCompleteProgress());
        }
        else
        {
            if (!SeniaPlayerData.instance.CanJumpToBossArea)
            {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap, this.areaDicTable[this.currentAreaID].areaname, this.GetQuestCompleteProgress());
            }
        }

        // True only when the area is neither realm_changearea nor boss_towertop, ranking is
        // inactive and CanJumpToBossArea is set. In that state even a completed quest goes to the
        // next-phase path instead of the category switch.
        var isInBossArea = areaCategory != AreaCategory.realm_changearea &&
                           areaCategory != AreaCategory.boss_towertop &&
                        areaCategory != AreaCategory.boss_towertop &&
                            RankingManager.instance.isActive == false &&
                            SeniaPlayerData.instance.CanJumpToBossArea;

        // This is the quest-complete path. The else branch covers an unfinished quest, a flee, and
        // a completed quest while isInBossArea holds.
        if (ret_questComplete && !isInBossArea)
        {
            //quest complete
            Debug.Log("quest complete");
            // Every completed quest logs the area. The four boss categories listed below also log
            // the map.
            SeniaAnalyticsManager.LogArea(SeniaPlayerData.instance.CurrentAreaID.ToString());
            if (areaCategory == AreaCategory.boss_home || areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop || areaCategory == AreaCategory.boss_bgm)
            {
                SeniaAnalyticsManager.LogMap(SeniaPlayerData.instance.CurrentAreaID.ToString());
            }
            // The mob is removed before the SkillEnd wait. That wait runs only when dieType's
            // underlying value is not negative.
            this.DestroyCurrentBattleMob();
            if (dieType >= 0)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.WaitAnimEvent(BattleAnimEvent.SkillEnd, 10)));
            }
            // Emptied after the SkillEnd wait, so the next fight starts with no recorded attack
            // animation events.
            this.receivedAnimAtkEvent.Clear();

            // Only boss_op and boss_towertop count as boss areas for the dialog. For them, the
            // objects tagged BattleCamera are gathered before State_ShowDialog runs.
            bool isBossArea = (areaCategory == AreaCategory.boss_op || areaCategory == AreaCategory.boss_towertop);
            if (isBossArea)
            {
                this.listBattleCamera = GameObject.FindGameObjectsWithTag("BattleCamera");
            }
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.State_ShowDialog(false, isBossArea)));
            // If PROGRESS is unfinished, it is awaited. If GOD_REALM is finished, FREE_MOON_MOON
            // starts at its configured area without waiting. If GOD_REALM is unfinished, the god
            // realm tutorial branch below applies.
            if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS) == false)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PROGRESS)));
            }
            else if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM))
            {
                if (TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON) == false && this.currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID)
                {
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
                }
            }
            else  //god realm tutorial
            {
                // At the realm tutorial area, the saved area advances by one and LastAreaID
                // follows it, and the GOD_REALM tutorial starts without waiting. The coroutine
                // then exits, which skips the category switch and the final save.
                if (this.currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID)
                {
                    SeniaPlayerData.instance.CurrentAreaID++;//20190211bugfix
                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM));
                    this.isShowMobDie = false;
                    yield break;
                }
            }
            Debug.Log("!$! 13432434324234 ---------" + areaCategory);

            // Cases that end in yield break also skip the common cleanup after the switch. The
            // other cases fall through to it.
            switch (areaCategory)
            {
                // If the next area is boss_towertop or boss_bgm, the game saves, switches maps
                // with (true, false) and exits at once. Otherwise it moves to the next position on
                // the same map. Example: current area 12 with area 13 boss_bgm takes the map
                // switch.
                case AreaCategory.minion:
                    {
                        if (this.areaDicTable.ContainsKey(this.currentAreaID + 1))
                        {
                            AreaCategory nextAreaCategory = this.areaDicTable[(this.currentAreaID + 1)].category;
                            if (nextAreaCategory == AreaCategory.boss_towertop || nextAreaCategory == AreaCategory.boss_bgm)
                            {
                                SeniaPlayerData.SaveToPlayerPrefs(true);
                                Timing.RunCoroutine(this.State_GotoNextAreaMap(true, false));
                                this.isShowMobDie = false;
                                yield break;
                            }
                        }
                        this.UpdateHometopSetting(this.currentAreaID, false);
                        Timing.RunCoroutine(this.State_GotoNextAreaPos());
                        this.isShowMobDie = false;
                        break;
                    }
                // Follows exactly the same steps as the minion case.
                case AreaCategory.boss:
                    {
                        if (this.areaDicTable.ContainsKey(this.currentAreaID + 1))
                        {
                            AreaCategory nextAreaCategory = this.areaDicTable[(this.currentAreaID + 1)].category;
                            if (nextAreaCategory == AreaCategory.boss_towertop || nextAreaCategory == AreaCategory.boss_bgm)
                            {
                                SeniaPlayerData.SaveToPlayerPrefs(true);
                                Timing.RunCoroutine(this.State_GotoNextAreaMap(true, false));
                                this.isShowMobDie = false;
                                yield break;
                            }
                        }
                        this.UpdateHometopSetting(this.currentAreaID, false);
                        Timing.RunCoroutine(this.State_GotoNextAreaPos());
                        this.isShowMobDie = false;
                        break;
                    }
                // Records the cleared map, then switches maps with both flags set. The map
                // coroutine is started but not awaited.
                case AreaCategory.boss_changearea:
                    {
                        SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                        this.UpdateHometopSetting(this.currentAreaID, false);
                        Timing.RunCoroutine(this.State_GotoNextAreaMap(true, true));
                        this.isShowMobDie = false;
                        break;
                    }
                case AreaCategory.boss_op:
                    {
                        // On later clears, the saved area advances when the table holds an entry
                        // after the battle's current area. After a one-second pause the home top
                        // scene loads.
                        if (SeniaPlayerData.instance.isClearPrologue)
                        {
                            if (this.areaDicTable.ContainsKey(this.currentAreaID + 1))
                            {
                                SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.CurrentAreaID + 1;
                                SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                            }
                            yield return Timing.WaitForSeconds(1);
                            this.ChangeToHomeTopScene();
                        }
                        else
                        {
                            // On the first clear, the prologue is marked done and the map is saved
                            // as cleared. The back button is blocked and the movie player UI
                            // opens, with OnMoviePlayerOpened as the callback. No scene change is
                            // made here.
                            SeniaPlayerData.instance.isClearPrologue = true;
                            SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                            this.UpdateHometopSetting(this.currentAreaID, false);
                            UIManager.instance.StopUseBackBtn = true;
                            UIManager.instance.OpenUI<MoviePlayerUI>("UI/ui_movieplayer", this.OnMoviePlayerOpened,
                                                                        UIManager.TransferEffect.NONE, false);
                        }
                        break;
                    }
                case AreaCategory.boss_home:
                    {
                        // While ranking is active, neither the cleared map nor the area progress
                        // is saved.
                        if (RankingManager.instance.isActive == false)
                        {
                            SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                            this.UpdateHometopSetting(this.currentAreaID, false);
                        }

                        if (this.areaDicTable.ContainsKey(this.currentAreaID + 1) && RankingManager.instance.isActive == false)
                        {
                            SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.CurrentAreaID + 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }

                        // This flag is set before BattleShowQuestClear is sent. The loop further
                        // down waits until something clears it.
                        this.isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);
                        if (this.currentPartnerAnimController != null)
                        {
                            this.currentPartnerAnimController.Run(true);
                        }
                        this.characterControllerBase.PlayRun();
                        // The character and partner run and slide to local x 1440 over two
                        // seconds. The four-second wait gives the tweens time to finish before the
                        // partner moves out and its reference is dropped.
                        LeanTween.moveLocalX(this.offsetSenia, 1440, 2);
                        LeanTween.moveLocalX(this.partnerOffset.gameObject, 1440, 2);
                        yield return Timing.WaitForSeconds(4);
                        if (this.currentPartnerAnimController != null)
                        {
                            this.currentPartnerAnimController.Moveout(true);
                            this.currentPartnerAnimController = null;
                        }
                        while (this.isShowingQuestClear)
                        {
                            yield return Timing.WaitForOneFrame;
                        }
                        yield return Timing.WaitForSeconds(0.2f);
                        this.ChangeToHomeTopScene();

                        break;
                    }
                // Inside this path ret_questComplete is already true. The branches are therefore
                // picked by the selected god realm index, the selected realm index, the category
                // and CanJumpToBossArea, in that order.
                case AreaCategory.boss_towertop:
                case AreaCategory.realm_changearea:
                    {
                        if (ret_questComplete == true && SeniaPlayerData.instance.SelectGodRealmIdx != -1)
                        {
                            UnityEngine.Debug.Log("!! 1111111111111111111============");
                            // A completed god realm returns straight to the home top scene.
                            this.ChangeToHomeTopScene();
                        }
                        else if (ret_questComplete == true && SeniaPlayerData.instance.SelectRealmIdx != -1)
                        {
                            UnityEngine.Debug.Log("!! 22222222222222222============");
                            // currentAreaID is set one below LastAreaID. Example: LastAreaID 40
                            // gives 39, and the check below then looks at area 41.
                            this.realmFinder.isChallenge = false;
                            this.currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;//目前只打完跨地圖的part, 尚未重置currentareaId

                            // The same index is removed from the realm id list and from the
                            // remaining-time list, so the two lists stay aligned. The selection is
                            // then cleared.
                            int RealmIdx = SeniaPlayerData.instance.SelectRealmIdx;

                            SeniaAnalyticsManager.LogRealm("clear", SeniaPlayerData.instance.ListRealmId[RealmIdx].ToString());
                            SeniaPlayerData.instance.ListRealmId.RemoveAt(RealmIdx);
                            SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(RealmIdx);
                            SeniaPlayerData.instance.SelectRealmIdx = -1;
                            // Only a fully progressed last area can unlock the boss jump, and only
                            // when the area two past currentAreaID exists and is one of the five
                            // boss categories.
                            if (SeniaPlayerData.instance.LastAreaProgress == 100)
                            {
                                if (this.areaDicTable.ContainsKey(this.currentAreaID + 2))
                                {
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
                            }

                            // Started without waiting. The save after the switch runs right away.
                            Timing.RunCoroutine(this.State_GotoNextAreaMap(true, true));
                        }
                        else if (areaCategory == AreaCategory.boss_towertop && ret_questComplete == true && SeniaPlayerData.instance.CanJumpToBossArea == false)
                        {
                            // Clearing the tower top without a pending boss jump ends the run. The
                            // map is saved, both area ids become -1 and the partner is unlocked.
                            // The game then waits for the ending loading UI and one more second
                            // before going home.
                            UnityEngine.Debug.Log("!! 3333333============");
                            SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                            this.UpdateHometopSetting(this.currentAreaID, true);
                            SeniaPlayerData.instance.CurrentAreaID = -1;//結尾了 
                            SeniaPlayerData.instance.LastAreaID = -1;
                            SeniaPlayerData.instance.UnlockPartner(713);
                            yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenEdLoadingUI()));
                            yield return Timing.WaitForSeconds(1);
                            this.ChangeToHomeTopScene();
                        }
                        else if (areaCategory == AreaCategory.realm_changearea && ret_questComplete == true)
                        {
                            // Reached when a realm_changearea completes with no realm or god realm
                            // selected.
                            UnityEngine.Debug.Log("!! 444444============");
                            UnityEngine.Debug.LogWarning("紀錄異常");

                            bool isError = false;
                            // The game can recover only when LastAreaID is in the table and is not
                            // itself a realm_changearea. It then rewinds currentAreaID to
                            // LastAreaID minus one and switches maps.
                            if (this.areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID))
                            {
                                if (this.areaDicTable[SeniaPlayerData.instance.LastAreaID].category != AreaCategory.realm_changearea)
                                {
                                    //將中斷執行
                                    this.currentAreaID = SeniaPlayerData.instance.LastAreaID - 1;
                                    Timing.RunCoroutine(this.State_GotoNextAreaMap(true, true));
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

                            if (isError == true)
                            {
                                //進入異常處理
                                SeniaPlayerData.instance.CurrentAreaID = -1; //place
                                SeniaPlayerData.instance.LastAreaID = -1;
                                SeniaPlayerData.instance.SelectRealmIdx = -1;
                                SeniaPlayerData.instance.SelectGodRealmIdx = -1;
                                //fakeClick
                                this.isShowingQuestClear = true;

                                yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                                EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);
                                if (areaCategory == AreaCategory.realm_changearea)
                                {
                                    if (this.currentPartnerAnimController != null)
                                    {
                                        this.currentPartnerAnimController.Run(true);
                                    }
                                    this.characterControllerBase.PlayRun();
                                    LeanTween.moveLocalX(this.offsetSenia, 1440, 2);
                                    LeanTween.moveLocalX(this.partnerOffset.gameObject, 1440, 2);
                                    yield return Timing.WaitForSeconds(4);
                                    if (this.currentPartnerAnimController != null)
                                    {
                                        this.currentPartnerAnimController.Moveout(true);
                                        this.currentPartnerAnimController = null;
                                    }
                                }
                                while (this.isShowingQuestClear)
                                {
                                    yield return Timing.WaitForOneFrame;
                                }
                                yield return Timing.WaitForSeconds(0.2f);
                                this.ChangeToHomeTopScene();
                            }
                        }
                        else
                        {
                            // Covers, for example, a tower top cleared while CanJumpToBossArea is
                            // still true and no realm is selected. Nothing is scheduled, and only
                            // the common cleanup below runs.
                            break;
                        }
                        break;
                    }
                case AreaCategory.boss_bgm:
                    {
                        // When ranking is inactive, the map and progress are saved. With no next
                        // area, both area ids become -1. The run and slide start, and the partner
                        // moves out right after the tweens begin.
                        if (RankingManager.instance.isActive == false)
                        {
                            SeniaPlayerData.instance.SaveClearMap(this.areaDicTable[this.currentAreaID].mapid);
                            this.UpdateHometopSetting(this.currentAreaID, false);

                            if (this.areaDicTable.ContainsKey(this.currentAreaID + 1))
                            {
                                SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.CurrentAreaID + 1;
                                SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                            }
                            else
                            {
                                SeniaPlayerData.instance.CurrentAreaID = -1;
                                SeniaPlayerData.instance.LastAreaID = -1;
                            }
                            if (this.currentPartnerAnimController != null)
                            {
                                this.currentPartnerAnimController.Run(true);
                            }
                            this.characterControllerBase.PlayRun();
                            LeanTween.moveLocalX(this.offsetSenia, 1440, 2);
                            LeanTween.moveLocalX(this.partnerOffset.gameObject, 1440, 2);
                            if (this.currentPartnerAnimController != null)
                            {
                                this.currentPartnerAnimController.Moveout(true);
                                this.currentPartnerAnimController = null;
                            }
                        }

                        // The quest-clear pause, event and wait happen whether or not ranking is
                        // active.
                        this.isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);
                        while (this.isShowingQuestClear)
                        {
                            yield return Timing.WaitForOneFrame;
                        }
                        yield return Timing.WaitForSeconds(0.2f);
                        this.ChangeToHomeTopScene();

                        break;
                    }
                case AreaCategory.debug:
                    {
                        // The debug category moves to the next position through its own debug
                        // coroutine.
                        Timing.RunCoroutine(this.State_DebugGotoNextAreaPos());
                        this.isShowMobDie = false;
                        break;
                    }
                default:
                    {
                        // An unknown category only logs a warning. The common cleanup still runs.
                        Debug.LogWarning("areaCategory=" + areaCategory);
                        this.isShowMobDie = false;
                        break;
                    }
            }
            // Runs for every case that breaks instead of yielding out. It saves even when a map or
            // position coroutine was just started and is still running.
            this.isShowMobDie = false;
            SeniaPlayerData.SaveToPlayerPrefs(true);
        }
        else
        {
            // Categories numerically at or below minion clear the selected realm. isPause then
            // takes the result of the realm finder's kill-amount check.
            if ((int)areaCategory <= (int)AreaCategory.minion)//1 小怪
            {
                SeniaPlayerData.instance.SelectRealmIdx = -1;
                this.isPause = this.realmFinder.CheckReachKillAmount();
            }
            
            this.DestroyCurrentBattleMob();
            
            // This mirrors the quest-complete path: destroy the mob, wait for SkillEnd when
            // dieType is not negative, and clear the recorded events.
            if (dieType >= 0)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.WaitAnimEvent(BattleAnimEvent.SkillEnd, 10)));
            }
            this.receivedAnimAtkEvent.Clear();

            // Cleared before the next phase is scheduled, so the next death can start its own
            // sequence.
            this.isShowMobDie = false;
            // Stops a second State_ShowNextPhaseMob from starting while one is already flagged.
            // The check is repeated after the tutorial, because the flag may change during that
            // awaited wait.
            if (this.isShowNextPhaseMob)
            {
                UnityEngine.Debug.LogError("State_ShowNextPhaseMob 不可重複1");
            }
            else
            {
                // Once SP reaches 9, the character level-up tutorial is awaited, until that
                // tutorial is marked complete.
                if (SeniaPlayerData.instance.SP >= 9 && !TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP))
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
                }

                if (this.isShowNextPhaseMob)
                {
                    UnityEngine.Debug.LogError("State_ShowNextPhaseMob 不可重複2");
                    yield break;
                }
                else
                {
                    // The flag is set before the coroutine starts, and the coroutine is not
                    // awaited, so this sequence ends at once.
                    this.isShowNextPhaseMob = true;
                    Timing.RunCoroutine(this.State_ShowNextPhaseMob(false));
                }
            }
        }
    }
}
