/*
 * Runs as a coroutine when the current battle mob dies or flees, and covers everything between
 * that moment and the next fight or scene change. It first blocks further attacks and waits, with
 * 10-second time-outs, for skill, partner and fairy attacks to finish. Unless the mob fled, it
 * then drops rewards and starts tutorials based on what dropped. If the area's quest is now
 * complete and no boss jump is pending, it branches on the area category to save clears, move area
 * IDs, play run-out animations or a movie, or return to the home-top scene. Otherwise it removes
 * the mob and starts the next phase mob.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using MovementEffects;
using UnityEngine;

public partial class BattleScene : MonoBehaviour {
    /// <summary>
    /// dieType picks the behaviour: Flee skips drops, the realm counter and the quest update; Kill
    /// also sends BattleMobDie. Values whose integer form is negative skip the wait for the
    /// SkillEnd animation event.
    /// </summary>
    private IEnumerator<float> State_ShowMobDie(BattleMobDieType dieType) {
        // Mob attacks are blocked first, and the retire-boss and group-skill buttons are disabled,
        // so neither can be used while the death sequence plays out.
        canAttackMob = false;
        EventManager.instance.SendEvent (EventManager.EventID.MenuUiEnableRetireBossBtn, false);
        EventManager.instance.SendEvent (EventManager.EventID.MenuUiEnableGroupSkillButton, false);
        if (dieType == BattleMobDieType.Kill){
            EventManager.instance.SendEvent (EventManager.EventID.BattleMobDie, true);
        }

        // Each wait loop gives up after about 10 seconds of summed frame time, logging an error
        // and carrying on instead of waiting forever. At 60 fps that is roughly 600 frames.
        float t = 10;
        while (isSkillAttackMob || isPartnerAttackMob){
            t -= Time.deltaTime;
            if (t < 0){
                Debug.LogError("State_ShowMobDie: isSkillAttackMob");
                break;
            }
            
            yield return Timing.WaitForOneFrame;
        }
        // The timer is reset so the fairy wait gets its own full 10-second budget rather than
        // whatever the first loop left over.
        t = 10;
        while (isFairyAttackMob){
            t -= Time.deltaTime;
            if (t < 0){
                Debug.LogError("State_ShowMobDie: isFairyAttackMob");
                break;
            }
            
            yield return Timing.WaitForOneFrame;
        }

        // The category is read once and drives the drops, the quest-complete branch and the switch
        // below. currentAreaID is expected to be a key of areaDicTable here.
        AreaCategory areaCategory = areaDicTable[currentAreaID].category;
        // vector2 stays (0,0) on a flee, so neither drop tutorial starts. Otherwise its components
        // act as flags: a nonzero x starts the summon-partner tutorial, and a nonzero y starts the
        // weapon level-up tutorial.
        Vector2 vector2 = new Vector2(0, 0);
        if (dieType != BattleMobDieType.Flee) {
            DropOutSp ();
            vector2 = DropItemAndWeapon ();
            // The ads chest is dropped only in minion areas, and only when dropAdsChest is set.
            if (dropAdsChest && areaCategory == AreaCategory.minion){
                DropAdsChest();
            }
            EventManager.instance.SendEvent (EventManager.EventID.RealmCounter);
        }

        // The drop tutorials start only after the MobDie animation event wait, which is given
        // 15.0f as its limit.
        yield return Timing.WaitUntilDone (Timing.RunCoroutine (WaitAnimEvent (BattleAnimEvent.MobDie, 15.0f)));
        if (vector2.x != 0){
            yield return Timing.WaitUntilDone (Timing.RunCoroutine (TutorialManager.instance.StartTutorial (
                TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER)));
        }
        if (vector2.y != 0){
            yield return Timing.WaitUntilDone (Timing.RunCoroutine (TutorialManager.instance.StartTutorial (
                TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP)));
        }

        UpdateMobHpBar (false);
        // isQuestComplete stays false on a flee, so a fled mob always takes the final else branch
        // and spawns the next phase mob.
        bool isQuestComplete = false;
        if (dieType != BattleMobDieType.Flee){
            isQuestComplete = UpdateQuestCompleteState();
        }
        // The map UI is refreshed when a realm or god realm is selected, or when no boss jump is
        // pending. Outside a realm with a boss jump pending, it is left as it is.
        if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap,
            areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
        }
        else if (!SeniaPlayerData.instance.CanJumpToBossArea)
        {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateMap,
                areaDicTable[currentAreaID].areaname, GetQuestCompleteProgress());
        }

        // bossCondition is true when a boss jump is allowed, no ranking is active, and the area is
        // neither a realm change area nor a tower top. For example, a completed minion quest with
        // CanJumpToBossArea set and ranking inactive gives true, so the method skips the area
        // switch and spawns the next phase mob instead.
        bool bossCondition = (areaCategory != AreaCategory.realm_changearea &&
                areaCategory != AreaCategory.boss_towertop &&
                areaCategory != AreaCategory.boss_towertop) &&
                !RankingManager.instance.isActive &&
                SeniaPlayerData.instance.CanJumpToBossArea;
        if (isQuestComplete && !bossCondition) {
            Debug.Log ("quest complete");
            // Every completed quest logs its area, but only the four boss categories listed below
            // also log the map.
            SeniaAnalyticsManager.LogArea (SeniaPlayerData.instance.CurrentAreaID+"");
            if (areaCategory == AreaCategory.boss_home ||
                areaCategory == AreaCategory.boss_op ||
                areaCategory == AreaCategory.boss_towertop ||
                areaCategory == AreaCategory.boss_bgm) {
                SeniaAnalyticsManager.LogMap (SeniaPlayerData.instance.CurrentAreaID+"");
            }
            // The mob is destroyed before the SkillEnd wait, and receivedAnimAtkEvent is cleared
            // only after that wait ends.
            DestroyCurrentBattleMob ();
            if ((int)dieType >= 0){
                yield return Timing.WaitUntilDone (Timing.RunCoroutine (WaitAnimEvent (BattleAnimEvent.SkillEnd, 10.0f)));
            }
            receivedAnimAtkEvent.Clear ();

            // Only boss_op and boss_towertop areas show the boss dialog, and the battle cameras
            // are collected by tag just before it runs.
            bool isBossDialog = (areaCategory == AreaCategory.boss_op ||
                                 areaCategory == AreaCategory.boss_towertop);
            
            if (isBossDialog){
                listBattleCamera = GameObject.FindGameObjectsWithTag ("BattleCamera");
            }
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(State_ShowDialog (false, isBossDialog)));
            
            // Tutorials are checked in order: PROGRESS first; once that is done, GOD_REALM only in
            // its tutorial area; once both are done, FREE_MOON_MOON only in its own area. The last
            // two are started without waiting for them.
            if (!TutorialManager.instance.IsCompleteTutorial (TutorialManager.TUTORIAL_STATE.PROGRESS)) {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine (TutorialManager.instance.StartTutorial (TutorialManager.TUTORIAL_STATE.PROGRESS)));
            } else if (!TutorialManager.instance.IsCompleteTutorial (TutorialManager.TUTORIAL_STATE.GOD_REALM)) {
                // In the god realm tutorial area, the saved area moves forward by one and the
                // coroutine ends early. This skips the area switch and the save at the end of the
                // method.
                if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Realm_AreaID) {
                    SeniaPlayerData.instance.CurrentAreaID++;
                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    Timing.RunCoroutine (TutorialManager.instance.StartTutorial (TutorialManager.TUTORIAL_STATE.GOD_REALM));
                    this.isShowMobDie = false;
                    yield break;
                }
            } else {
                if (!TutorialManager.instance.IsCompleteTutorial (TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON)) {
                    if (currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_FreeMoonMoon_AreaID) {
                        Timing.RunCoroutine (TutorialManager.instance.StartTutorial (TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON));
                    }
                }
            }

            switch (areaCategory) {
                case AreaCategory.minion:
                case AreaCategory.boss:
                    // For minion and boss areas, if the next area is a tower-top or bgm boss, the
                    // method saves and moves to the next map, then exits. That exit skips the save
                    // at the end, which is why it saves here.
                    if (areaDicTable.ContainsKey (currentAreaID + 1)) {
                        AreaCategory areaCategory2 = this.areaDicTable[this.currentAreaID + 1].category;
                        if (areaCategory2 == AreaCategory.boss_towertop || areaCategory2 == AreaCategory.boss_bgm) {
                            SeniaPlayerData.SaveToPlayerPrefs (true);
                            Timing.RunCoroutine (State_GotoNextAreaMap (true, false));
                            isShowMobDie = false;
                            yield break;
                        }
                    }

                    // Otherwise play moves to the next position within the same map.
                    UpdateHometopSetting (currentAreaID);
                    Timing.RunCoroutine (State_GotoNextAreaPos ());
                    isShowMobDie = false;
                    break;
                case AreaCategory.boss_changearea:
                    // A boss_changearea clear records the map as cleared before moving to the next
                    // map.
                    SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                    UpdateHometopSetting (currentAreaID);
                    Timing.RunCoroutine (State_GotoNextAreaMap (true, true));
                    isShowMobDie = false;
                    break;
                
                case AreaCategory.boss_op:
                    // On the first clear, isClearPrologue is set, the map clear is recorded, the
                    // back button is blocked and the movie player opens with a movie file and a
                    // loading key; the area ID is not moved forward on this path. On later clears,
                    // the area ID moves forward when a next area exists, and the scene returns
                    // home after one second.
                    if (SeniaPlayerData.instance.isClearPrologue) {
                        if (areaDicTable.ContainsKey (currentAreaID + 1)) {
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }
                        yield return Timing.WaitForSeconds (1);
                        ChangeToHomeTopScene ();
                    }
                    else {
                        SeniaPlayerData.instance.isClearPrologue = true;
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting (currentAreaID);
                        UIManager.instance.StopUseBackBtn = true;
                        UIManager.instance.OpenUI<MoviePlayerUI> ("UI/ui_movieplayer",
                            get => { get.AAA ("boss_movie.mp4", "now_loading_chapter"); },
                            UIManager.TransferEffect.NONE, false);
                    }

                    break;
                case AreaCategory.boss_home:
                    // While a ranking is active, boss_home neither records the clear nor moves the
                    // area ID forward, but it still shows the quest clear and returns home.
                    if (!RankingManager.instance.isActive)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting (currentAreaID);
                    }
                    if (areaDicTable.ContainsKey (currentAreaID + 1) && !RankingManager.instance.isActive){
                        SeniaPlayerData.instance.CurrentAreaID += 1;
                        SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    }
                    // This method never resets isShowingQuestClear, so the loop below ends only
                    // when other code clears it after the quest-clear display.
                    isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds (SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                    EventManager.instance.SendEvent (EventManager.EventID.BattleShowQuestClear);
                    if (currentPartnerAnimController != null){
                        currentPartnerAnimController.Run (true);
                    }
                    characterControllerBase.PlayRun ();
                    // The run-out tweens both offsets to local x 1440 over 2 seconds. The 4-second
                    // wait then lets them finish before the partner is moved out and its
                    // controller reference is dropped.
                    LeanTween.moveLocalX(offsetSenia, 1440, 2.0f);
                    LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2.0f);
                    yield return Timing.WaitForSeconds (4.0f);
                    if (currentPartnerAnimController != null) {
                        currentPartnerAnimController.Moveout (true);
                        currentPartnerAnimController = null;
                    }

                    while (isShowingQuestClear){
                        yield return Timing.WaitForOneFrame;
                    }

                    yield return Timing.WaitForSeconds (0.2f);
                    ChangeToHomeTopScene ();

                    break;
                case AreaCategory.boss_towertop:
                case AreaCategory.realm_changearea:

                    // The branches are tried in order: a god realm selected, then a realm
                    // selected, then a tower top cleared with no boss jump pending, then a
                    // fallback for realm change areas.
                    if (isQuestComplete && SeniaPlayerData.instance.SelectGodRealmIdx != -1)
                    {
                        // A god realm clear restores CurrentAreaID from LastAreaID and saves the
                        // clear. The run-out plays only in realm change areas. This path returns
                        // home after 1.2 seconds, without sending BattleShowQuestClear or waiting
                        // on isShowingQuestClear.
                        SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                        SeniaPlayerData.instance.SaveClearGodRealm();
                        SeniaAnalyticsManager.LogGodRealm ("clear", SeniaPlayerData.instance.SelectGodRealmIdx+"");
                        isShowingQuestClear = true;
                        yield return Timing.WaitForSeconds (SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                        if (areaCategory == AreaCategory.realm_changearea)
                        {
                            if (currentPartnerAnimController != null){
                                currentPartnerAnimController.Run (true);
                            }
                            characterControllerBase.PlayRun ();
                            LeanTween.moveLocalX(offsetSenia, 1440, 2.0f);
                            LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2.0f);
                            yield return Timing.WaitForSeconds (4.0f);
                            if (currentPartnerAnimController != null) {
                                currentPartnerAnimController.Moveout(true);
                                currentPartnerAnimController = null;
                            }
                        }

                        yield return Timing.WaitForSeconds (1.2f);
                        ChangeToHomeTopScene ();
                    }
                    else if (isQuestComplete && SeniaPlayerData.instance.SelectRealmIdx != -1)
                    {
                        realmFinder.isChallenge = false;
                        // currentAreaID becomes one less than LastAreaID before
                        // State_GotoNextAreaMap runs. Hence currentAreaID + 2 below is the area
                        // after LastAreaID: with LastAreaID 50, currentAreaID is 49 and area 51 is
                        // checked.
                        currentAreaID = SeniaPlayerData.instance.LastAreaID-1;
                        int idx = SeniaPlayerData.instance.SelectRealmIdx;
                        SeniaAnalyticsManager.LogRealm ("clear", SeniaPlayerData.instance.ListRealmId[idx]+"");
                        // ListRealmId and ListRealmRemainTime are parallel lists, so the same
                        // index is removed from both, and then the selection is cleared. idx must
                        // be a valid index in both lists.
                        SeniaPlayerData.instance.ListRealmId.RemoveAt (idx);
                        SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt (idx);
                        SeniaPlayerData.instance.SelectRealmIdx = -1;
                        // With the last area at 100 progress, a boss jump is allowed when the
                        // following area is any of the five boss categories checked below.
                        if (SeniaPlayerData.instance.LastAreaProgress == 100 && areaDicTable.ContainsKey (currentAreaID + 2)){
                            if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_changearea){
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss){
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_home){
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_towertop){
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                            else if (areaDicTable[currentAreaID + 2].category == AreaCategory.boss_bgm){
                                SeniaPlayerData.instance.CanJumpToBossArea = true;
                            }
                        }
                        Timing.RunCoroutine (State_GotoNextAreaMap (true, true));
                    }
                    else if (areaCategory == AreaCategory.boss_towertop && isQuestComplete &&
                             ! SeniaPlayerData.instance.CanJumpToBossArea) {
                        // Clearing the tower top with no boss jump pending records the clear,
                        // calls UpdateHometopSetting with true, resets both area IDs to -1 and
                        // unlocks partner 713. It then waits for the loading UI coroutine before
                        // going home.
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting (currentAreaID, true);
                        SeniaPlayerData.instance.CurrentAreaID = -1;
                        SeniaPlayerData.instance.LastAreaID = -1;
                        SeniaPlayerData.instance.UnlockPartner (713);
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine (SceneManager.instance.StartOpenEdLoadingUI ()));
                        yield return Timing.WaitForSeconds (1);
                        ChangeToHomeTopScene ();
                    }
                    else if (areaCategory == AreaCategory.realm_changearea && isQuestComplete) {
                        Debug.LogWarning("紀錄異常");
                        
                        // A realm change area cleared with no realm selected resumes from
                        // LastAreaID if that area exists and is not itself a realm change area.
                        // Otherwise it resets the area IDs and both realm selections to -1 and
                        // returns home after the quest clear.
                        bool isReadError = false;
                        if (areaDicTable.ContainsKey(SeniaPlayerData.instance.LastAreaID)) {
                            if (areaDicTable[SeniaPlayerData.instance.LastAreaID].category != AreaCategory.realm_changearea)
                            {
                                // As in the realm branch, one less than LastAreaID is used as the
                                // starting point for State_GotoNextAreaMap.
                                currentAreaID = SeniaPlayerData.instance.LastAreaID  - 1;
                                Timing.RunCoroutine (State_GotoNextAreaMap (true, true));
                            } else {
                                isReadError = true;
                            }
                        } else {
                            isReadError = true;
                        }

                        if (isReadError) {
                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                            SeniaPlayerData.instance.SelectRealmIdx = -1;
                            SeniaPlayerData.instance.SelectGodRealmIdx = -1;
                            isShowingQuestClear = true;
                            yield return Timing.WaitForSeconds (SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                            EventManager.instance.SendEvent (EventManager.EventID.BattleShowQuestClear);
                            if (areaCategory == AreaCategory.realm_changearea)
                            {
                                if (currentPartnerAnimController != null){
                                    currentPartnerAnimController.Run (true);
                                }
                                characterControllerBase.PlayRun ();
                                LeanTween.moveLocalX(offsetSenia, 1440, 2.0f);
                                LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2.0f);
                                yield return Timing.WaitForSeconds (4.0f);
                                if (currentPartnerAnimController != null) {
                                    currentPartnerAnimController.Moveout(true);
                                    currentPartnerAnimController = null;
                                }
                            }
                            // This waits for other code to reset isShowingQuestClear, the same way
                            // the boss_home case does.
                            while (isShowingQuestClear) {
                                yield return Timing.WaitForOneFrame;
                            }

                            yield return Timing.WaitForSeconds(0.2f);
                            ChangeToHomeTopScene ();
                        }
                    }

                    break;
                case AreaCategory.boss_bgm:
                    // While a ranking is active, this case neither records the clear, moves the
                    // area IDs nor plays the run-out; it only shows the quest clear and returns
                    // home.
                    if (!RankingManager.instance.isActive)
                    {
                        SeniaPlayerData.instance.SaveClearMap(areaDicTable[currentAreaID].mapid);
                        UpdateHometopSetting(currentAreaID);
                        // If there is no next area, both area IDs become -1.
                        if (areaDicTable.ContainsKey (currentAreaID + 1)){
                            SeniaPlayerData.instance.CurrentAreaID += 1;
                            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                        }
                        else {
                            SeniaPlayerData.instance.CurrentAreaID = -1;
                            SeniaPlayerData.instance.LastAreaID = -1;
                        }
                        if (currentPartnerAnimController != null) {
                            currentPartnerAnimController.Run (true);
                        }
                        characterControllerBase.PlayRun ();
                        // Unlike boss_home, there is no wait after the tweens start, so the
                        // partner is moved out and dropped at once.
                        LeanTween.moveLocalX(offsetSenia, 1440, 2.0f);
                        LeanTween.moveLocalX(partnerOffset.gameObject, 1440, 2.0f);
                        if (currentPartnerAnimController != null) {
                            currentPartnerAnimController.Moveout (true);
                            currentPartnerAnimController = null;
                        }
                    }
                    isShowingQuestClear = true;
                    yield return Timing.WaitForSeconds (SeniaDefineScriptableObject.instance.QuestClearPauseTime);
                    EventManager.instance.SendEvent (EventManager.EventID.BattleShowQuestClear);
                    while (isShowingQuestClear){
                        yield return Timing.WaitForOneFrame;
                    }
                    
                    yield return Timing.WaitForSeconds (0.2f);
                    ChangeToHomeTopScene ();

                    break;
                case AreaCategory.debug:
                    // Debug areas move on to the next position through their own coroutine.
                    Timing.RunCoroutine (State_DebugGotoNextAreaPos ());
                    isShowMobDie = false;
                    break;
                default:
                    // Unrecognised categories only log the category. The flag reset and save below
                    // still run.
                    Debug.LogWarning ("areaCategory=" + areaCategory);
                    isShowMobDie = false;
                    break;
            }

            // Every switch case that did not exit early reaches this point, so the flag reset and
            // the save happen once here.
            this.isShowMobDie = false;
            SeniaPlayerData.SaveToPlayerPrefs (true);
        } else {
            // This branch is taken for a flee, an incomplete quest, or a pending boss jump. For
            // categories ordered at or below boss, the realm selection is cleared and isPause
            // takes the result of the realm finder's kill-amount check.
            if (areaCategory <= AreaCategory.boss) {
                SeniaPlayerData.instance.SelectRealmIdx = -1;
                this.isPause = this.realmFinder.CheckReachKillAmount ();
            }
            DestroyCurrentBattleMob ();
            if ((int)dieType >= 0){
                yield return Timing.WaitUntilDone (Timing.RunCoroutine (WaitAnimEvent (BattleAnimEvent.SkillEnd, 10.0f)));
            }
            receivedAnimAtkEvent.Clear ();
            isShowMobDie = false;
            // isShowNextPhaseMob keeps State_ShowNextPhaseMob from starting twice. It is checked
            // again after the tutorial wait, because it can change while that wait runs, and it is
            // set before the coroutine starts.
            if (isShowNextPhaseMob) {
                Debug.LogError ("State_ShowNextPhaseMob 不可重複1");
            }
            else {
                // The character level-up tutorial starts once SP reaches 9, if it has not been
                // completed yet.
                if (SeniaPlayerData.instance.SP >= 9 && !TutorialManager.instance.IsCompleteTutorial (TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)) {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine (TutorialManager.instance.StartTutorial (TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP)));
                }
                if (isShowNextPhaseMob) {
                    Debug.LogError ("State_ShowNextPhaseMob 不可重複2");
                }
                else {
                    isShowNextPhaseMob = true;
                    Timing.RunCoroutine (State_ShowNextPhaseMob (false));    
                }
            }
        }
    }
}
