/*
 * Turns player input and event-bus messages into battle results: damage, TP, HP bars, wave
 * progress and area changes. Tap, skill and fairy handlers check shared flags such as
 * canAttackMob, isPause, isTapAttackMob, isSkillAttackMob and isShowMobDie, then start Timing
 * coroutines that run the attack. Every damage helper takes a base value from BattleFormula,
 * passes it through the mob's CalculateDamage, shows a pooled damage text and refreshes the mob HP
 * bar. Rune handlers store chain and cooldown values that the skill and damage code reads later.
 * Retire, continue and movie callbacks write area IDs to SeniaPlayerData before rebuilding the
 * battle or changing scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using MovementEffects;
using Spine.Unity;
using ProjectParadise;
using UnityEngine.UI;
using Communication;
using InGameMenu;
using MovieUi;

public partial class BattleScene : MonoBehaviour
{
    /// <summary>
    /// Walks the four rune slots in order and sends one event for each slot. A slot id of 0 means
    /// the slot is empty and sends a lock event with the slot index; any other id sends that
    /// skill's SkillData. CurrentSkillRuneList needs at least four entries.
    /// </summary>
    void SetupSkillButtonData()
    {
        for(int i = 0; i < 4; i++) {
            int skillId = currentPlayerCharacterData.CurrentSkillRuneList[i];
            if(skillId == 0) {
                EventManager.instance.SendEvent(EventManager.EventID.SetSkillRuneLock, i);
                continue;
            }

            SkillData skillData = skillTable.GetSkillData(skillId);
            EventManager.instance.SendEvent(EventManager.EventID.UpdateSkillRune, skillData);
        }
    }

    void ClearSkillAnimEvent() 
    {
        // Removes every queued skill-phase animation event, including duplicates, and keeps other
        // event kinds such as tap-attack events in the list.
        receivedAnimAtkEvent.RemoveAll((x) => { return x == BattleAnimEvent.SkillMultiple || 
            x == BattleAnimEvent.SkillCheckMobDie || x == BattleAnimEvent.SkillEnd; });
    }

    /// <summary>
    /// Expects args[0] as a float damage factor and args[1] as a bool; a missing or differently
    /// typed argument makes the cast throw. Nothing happens without a current mob or while the
    /// next-phase mob is being shown.
    /// </summary>
    void OnBattleFairyAttack(params object[] args)
    {
        if(currentBattleMobData == null) {
            return;
        }
        if(isShowNextPhaseMob) {
            return;
        }

        float factor = (float)args[0];
        bool isRealmBossImmortal = (bool)args[1];
        // Returns 0 when the player character has no HP left, and in that case no hit event is
        // sent.
        int damage = CalculateFairyAtkDamage(factor);
        if(damage > 0) {
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobHit);
        }
        if(isRealmBossImmortal) {
            DropOutSp(true);
        }
        // Clears the busy flag that OnClickFairy set, so the fairy can be triggered again.
        isFairyAttackMob = false;

        if(currentBattleMobData.currentHp <= 0) {
            // isShowMobDie is shared with OnBattleMobFlee, so only the first of a kill or a flee
            // starts the death sequence.
            if(isShowMobDie) {
                Debug.LogError("State_PartnerBuffAttackMob  OnBattleFairyAttack: BattleMobDieType=" + BattleMobDieType.Normal);
                return;
            }
            isShowMobDie = true;
            // CancelWith ties the coroutine to this GameObject, so it stops if the scene object is
            // destroyed.
            Timing.RunCoroutine(State_ShowMobDie(BattleMobDieType.FairyKill).CancelWith(gameObject));
        }
    }

    /// <summary>
    /// The player's battleAtk is scaled before the formula runs: atk 200 with factor 1.5 passes 300
    /// to BattleFormula. The mob then applies the result, and the applied value is returned. The
    /// damage text is always shown with isCri true and the player's element.
    /// </summary>
    int CalculateFairyAtkDamage(float factor = 1f)
    {
        if(characterControllerBase.battleHP <= 0) {
            return 0;
        }
        int damage = BattleFormula.CalculateFairyAtkDamage(characterControllerBase.battleAtk * factor);
        damage = currentBattleMobData.CalculateDamage(damage);
        ShowBattleDamageEffect(damage, true);
        UpdateMobHpBar();
        return damage;
    }

    /// <summary>
    /// Uses the total partner attack that OnUpdatePartnerTotalAtk cached, plus the current
    /// partner's and the mob's elements. The factor is applied after the formula and then
    /// truncated: 120.7 × 2 = 241.4 becomes 241. currentPartnerData must be set before this runs.
    /// </summary>
    int CalculatePartnerAtkDamage(float factor = 1f)
    {
        if(characterControllerBase.battleHP <= 0) {
            return 0;
        }
        float calcDamage = BattleFormula.CalculatePartnerDamage(currentParnerTotalAtk, currentPartnerData.element,
            currentBattleMobData.element, currentPartnerData.atkmod);
        calcDamage = calcDamage * factor;
        int damage = currentBattleMobData.CalculateDamage((int)calcDamage);
        ShowBattleDamageEffect(damage, isPartner: true);
        UpdateMobHpBar();
        return damage;
    }

    /// <summary>
    /// Rolls for a crit once, and that single roll decides the damage formula, the TP gain, the
    /// camera shake, the sound and the cooldown event. TP is granted before the mob takes damage.
    /// </summary>
    int CalculateAtkDamage()
    {
        bool isCri = IsCri();
        int damage = BattleFormula.CalculateAtkDamage(characterControllerBase, currentBattleMobData, isCri);
        if(isCri) {
            characterControllerBase.battleTP += SeniaDefineScriptableObject.instance.battleCriTp;
            EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, ShakeCameraParam.Low);
            // criSubCooldownTime is above zero only while the matching rune sits in slot 3 (see
            // OnUpdateSkillRune).
            if(criSubCooldownTime > 0f) {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiCriSubCooldownTime, criSubCooldownTime);
            }
            SoundManager.instance.PlaySound(SOUNDFX_SWORD_CRI);
        }
        else {
            characterControllerBase.battleTP += SeniaDefineScriptableObject.instance.battleAtkTp;
        }
        damage = currentBattleMobData.CalculateDamage(damage);
        ShowBattleDamageEffect(damage, isCri);
        UpdateMobHpBar();
        return damage;
    }

    /// <summary>
    /// Slot id 0 means an empty slot. When TP exactly equals the cost the skill is allowed: TP 30
    /// with cost 30 leaves 0, which is not below zero.
    /// </summary>
    bool CanUseSkill(int skillIndex)
    {
        int skillId = currentPlayerCharacterData.CurrentSkillRuneList[skillIndex];
        if(skillId == 0) {
            return false;
        }
        SkillData skillData = skillTable.GetSkillData(skillId);
        if(characterControllerBase.battleTP - skillData.cost < 0) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A forced crit skips the random roll. The chain path uses this to guarantee crits.
    /// </summary>
    void CalculateMultipleSkillDamage(float factor, bool forceCri = false)
    {
        bool isCri = false;
        if(forceCri) {
            isCri = true;
        }
        else {
            isCri = IsCri();
        }
        int damage = BattleFormula.CalculateSkillDamage(characterControllerBase, currentSkillData,
            currentBattleMobData, isCri);
        if(isCri) {
            EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, ShakeCameraParam.Medium);
            SoundManager.instance.PlaySound(SOUNDFX_SWORD_CRI);

            // The cooldown event is sent only for crits of a skill that has this rune type and a
            // time above zero.
            if(currentSkillData.rune_effect_type == RuneEffectType.cri_cooldown_skill4 && criCoolDownSkill4Time > 0f) {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiCriCooldownSkilll4Time, criCoolDownSkill4Time);
            }
        }
        // The factor is applied after the crit formula and truncated: 157 × 1.5 = 235.5 becomes
        // 235 before the mob's own reduction.
        damage = (int)(damage * factor);
        damage = currentBattleMobData.CalculateDamage(damage);
        ShowBattleDamageEffect(damage, isCri);
        UpdateMobHpBar();
    }

    /// <summary>
    /// The single-hit version shakes the camera on a crit but plays no crit sound and sends no
    /// cooldown event.
    /// </summary>
    void CalculateSkillDamage()
    {
        bool isCri = IsCri();
        int damage = BattleFormula.CalculateSkillDamage(characterControllerBase, currentSkillData,
            currentBattleMobData, isCri);
        if(isCri) {
            EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, ShakeCameraParam.Medium);
        }
        damage = currentBattleMobData.CalculateDamage(damage);
        ShowBattleDamageEffect(damage, isCri);
        UpdateMobHpBar();
    }

    /// <summary>
    /// Each call takes two objects from the pool: the damage number and the element effect. The
    /// element pair is the partner's or the player's element against the mob's element.
    /// </summary>
    void ShowBattleDamageEffect(int damage, bool isCri = false, bool isPartner = false)
    {
        var go = GameObjectPoolManager.instance.EnableGameObject(KEY_BATLE_DAMAGE_TEXT, battleDamageEffect);
        var damageCp = go.go.GetComponent<BattleDamageEffect>();
        var goElementInhabit = GameObjectPoolManager.instance.EnableGameObject(KEY_BATLE_ELEMENT_INHABIT_EFFECT,
            battleElementInhabitEffect);
        var goElementInhabitCp = goElementInhabit.go.GetComponent<BattleElementInhabitEffect>();
        if(isPartner) {
            damageCp.Setup(go, damage, isCri, currentPartnerData.element);
            goElementInhabitCp.Setup(goElementInhabit, currentPartnerData.element, currentBattleMobData.element);
        }
        else {
            damageCp.Setup(go, damage, isCri, characterControllerBase.element);
            goElementInhabitCp.Setup(goElementInhabit, characterControllerBase.element, currentBattleMobData.element);
        }

    }

    void UpdateCharacterTpUI()
    {
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateTp, characterControllerBase.battleTP);
    }

    /// <summary>
    /// Subtracts the cost of currentSkillData without clamping. Callers rely on CanUseSkill having
    /// passed before the skill started.
    /// </summary>
    void CalculateTp()
    {
        characterControllerBase.battleTP -= currentSkillData.cost;
        UpdateCharacterTpUI();
    }

    void UpdateCharacterExpUI()
    {
        
    }

    void UpdateCharacterHpBar(bool forceDisable = false)
    {
        EventManager.instance.SendEvent(EventManager.EventID.UpdateHpSlider, characterControllerBase.battleHP, 
            characterControllerBase.battleHPMax);
    }

    /// <summary>
    /// With enableUI false the event carries no mob data. The retire paths use this form just
    /// before they destroy the mob.
    /// </summary>
    void UpdateMobHpBar(bool enableUI = true)
    {
        if(enableUI) {
            EventManager.instance.SendEvent(EventManager.EventID.UpdateMobHpSlider, enableUI, currentBattleMobData);
        }
        else {
            EventManager.instance.SendEvent(EventManager.EventID.UpdateMobHpSlider, enableUI);
        }
    }

    /// <summary>
    /// Sets the starting wave count for the current area. Realms and god realms always start at 0.
    /// A pending boss jump fills the count up to the area's wave total, so progress reads as
    /// complete.
    /// </summary>
    void GetQuestCompleteList()
    {      
        if(SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1)
        {
            areaDicTable[currentAreaID].currentWaveCount = 0;
        }
        else if(SeniaPlayerData.instance.CanJumpToBossArea)
        {
            areaDicTable[currentAreaID].currentWaveCount = areaDicTable[currentAreaID].wave;
        }
        else
        {
            areaDicTable[currentAreaID].currentWaveCount = 0;
        }
    }


    float GetQuestCompleteProgress()
    {
        // Gives progress as a fraction, for example 3 of 5 waves gives 0.6.
        AreaData areaData = areaDicTable[currentAreaID];
        return (float)areaData.currentWaveCount / (float)areaData.wave;
    }

    bool UpdateQuestCompleteState()
    {
        Debug.Log("UpdateQuestState: currentAreaID=" + currentAreaID);
        AreaData areaData = areaDicTable[currentAreaID];
        // Increments before comparing. With wave 5 and count 4 the count becomes 5 and true is
        // returned, so call this exactly once per cleared wave.
        areaData.currentWaveCount++;
        if(areaData.currentWaveCount >= areaData.wave) {
            return true;
        }
        return false;
    }

    void UpdateCharacterData()
    {
        Debug.Log("UpdateCharacterData");
        skillTable.UpdateSkillUnlock();
    }

    bool IsThreeCombo()
    {
        return false;
    }

    bool IsCri()
    {
        // The int overload of Random.Range excludes its upper bound, so it returns 0 to 99.
        // battleCri 25 therefore crits on 25 of 100 values. Values of 100 or more always crit, and
        // values of 0 or less never do.
        return (characterControllerBase.battleCri > UnityEngine.Random.Range(0, 100));
    }

    int GetAreaPosIndex(int currentAreaID)
    {

        // The parameter shadows the field of the same name. The result is a 1-based position
        // inside the map's area group: a first ID of 101 and a current ID of 103 give 3.
        int groupFirstID  = areaTable.GetFirstAreaGroupAreaID(areaDicTable[currentAreaID].mapid);
        
        return (currentAreaID-groupFirstID)+1;
    }  

    void OnBattleSkillStart(int skillBtnIndex)
    {
        if(!canAttackMob || isPause) {
            return;
        }
        if(isTapAttackMob) {
            return;
        }

        // The chain checks run before the isSkillAttackMob guard, so a chain can interrupt a skill
        // that is still running. Setting breakCurrentSkill lets the running skill coroutine stop.
        if(enableSkill01ChainSkill02 && skillBtnIndex == 1 && currentSkillData != null && currentSkillData.skillid == 0 &&
            CanUseSkill(skillBtnIndex)) {
            isSkillAttackMob = true;
            breakCurrentSkill = true;
            Timing.RunCoroutine(State_SkillAttackMobChain(skillBtnIndex));
            return;
        }

        if(enableSkill02ChainSkill01 && skillBtnIndex == 0 && currentSkillData != null && currentSkillData.skillid == 1 &&
            CanUseSkill(skillBtnIndex)) {
            isSkillAttackMob = true;
            breakCurrentSkill = true;
            Timing.RunCoroutine(State_SkillAttackMobChain(skillBtnIndex));
            return;
        }

        // While a skill runs, only button 2 can still start. Button 2 also never sets
        // isSkillAttackMob itself, so it does not block the other buttons.
        if(isSkillAttackMob && skillBtnIndex != 2) {
            return;
        }

        // TP 需大於 skill 工資
        if(!CanUseSkill(skillBtnIndex)) {
            return;
        }

        if(skillBtnIndex != 2) {
            isSkillAttackMob = true;
        }

        Timing.RunCoroutine(State_SkillAttackMob(skillBtnIndex));
    }

    void OnClickEventTouch(params object[] args)
    {
        isShowEventTouch = false;
    }

    void OnShowQuestClearComplete(params object[] args)
    {
        isShowingQuestClear = false;
    }

    public void OnClickTapAttack()
    {
        // The hold-to-auto-attack coroutine starts before the guards below, so it can begin even
        // while a single tap would be rejected. IsValid keeps it to one instance at a time.
        if(enableMoonMoon || tutorialMoonMoon) {
            if(!coroutineAutoAttackMob.IsValid) {
                coroutineAutoAttackMob = Timing.RunCoroutine(Coroutine_StartQuest4Attack_TapToStart());
            }
        }
        if(!canAttackMob || isShowMobDie || isPause) {
            return;
        }
        if(isTapAttackMob || isSkillAttackMob) {
            return;
        }
        EventManager.instance.SendEvent(EventManager.EventID.BattleTapAttack);
        isTapAttackMob = true;
        Timing.RunCoroutine(State_TapAttackMob());
    }

    public void OnReleaseTapAttack()
    {
        if(coroutineAutoAttackMob.IsValid) {
            Timing.KillCoroutines(coroutineAutoAttackMob);
            // Replaces the killed handle with a default one so that IsValid reads false on the
            // next press.
            coroutineAutoAttackMob = new CoroutineHandle();
        }
    }

    private void OnApplicationQuit()
    {
        // Realm cleanup runs before saving so the saved data no longer holds the cleared realm.
        CheckAlreadyClearRealmBoss();
        SeniaPlayerData.SaveToPlayerPrefs(false);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("!$! BattleScene OnApplicationPause =============" + pauseStatus);

        // Going to background records the offline time together with the partner attack, and
        // resuming computes the reward from it. Data is saved only on the pausing side.
        if(pauseStatus) {
            SeniaPlayerData.instance.SetLastOfflineRewardTime(currentParnerTotalAtk);
        }
        else {
            if(SeniaPlayerData.instance.CalculateOfflineReward(currentParnerTotalAtk)) {
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableOfflineRewardBtn);
            }
        }

        if(pauseStatus) {
            SeniaPlayerData.SaveToPlayerPrefs(false);
        }
    }

    public void OnClickFairy()
    {
        if(!canAttackMob || isPause) {
            return;
        }
        if(isFairyAttackMob) {
            return;
        }
        if(isTapAttackMob || isSkillAttackMob) {
            return;
        }

        // The return value of Attack() becomes the busy flag. OnBattleFairyAttack clears it again.
        isFairyAttackMob = fairyAnimController.Attack();
    }

    void CheckAlreadyClearRealmBoss()
    {
        // Removes the same index from both realm lists so ListRealmId and ListRealmRemainTime stay
        // aligned. The index must be valid, and the selection is then reset to -1 and the area
        // restored to LastAreaID.
        if(realmFinder.isChallenge && alreadyGetItemAndWeapon) {

            int selectRealmIdx = SeniaPlayerData.instance.SelectRealmIdx;
            SeniaPlayerData.instance.ListRealmId.RemoveAt(selectRealmIdx);
            SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt(selectRealmIdx);
            SeniaPlayerData.instance.SelectRealmIdx = -1;

            SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
        }
    }

    void OnBattleFairyRecoverHp(params object[] args)
    {
        if(characterControllerBase.battleHP > 0) {
            // Heals a share of max HP set by the power of the rune in slot 2: 1000 max HP with
            // power 0.15 heals 150.
            SkillData skillData = skillTable.GetSkillData(currentPlayerCharacterData.CurrentSkillRuneList[2]);
            int recoverHp = (int)(characterControllerBase.battleHPMax * skillData.power);
            characterControllerBase.RevertHP(recoverHp);
        }
        else {
            Debug.LogError("OnBattleFairyRecoverHp: character is dead");
        }
    }

    /// <summary>
    /// Chooses a branch in this order: ranking mode, god realm (back to the home scene), realm
    /// (rebuild LastAreaID in place), boss tower-top or BGM area (step back one area ID and
    /// rebuild), and otherwise walk back to the previous area position.
    /// </summary>
    void OnBattleRetireBoss(params object[] args)
    {
        if(RankingManager.instance.isActive) {
            RankingManager.instance.UnRegisterEvent(false);
        }
        else {
            if(SeniaPlayerData.instance.SelectGodRealmIdx != -1) {
                Debug.LogError("in god realm: SelectGodRealmIdx" + SeniaPlayerData.instance.SelectGodRealmIdx);
                SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                SeniaPlayerData.instance.SelectGodRealmIdx = -1;
                ChangeToHomeTopScene();
                return; 
            }

            if(SeniaPlayerData.instance.SelectRealmIdx != -1) {
                Debug.LogError("in realm: SelectRealmIdx=" + SeniaPlayerData.instance.SelectRealmIdx);
                UpdateMobHpBar(false);
                DestroyCurrentBattleMob();

                SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                SeniaPlayerData.instance.SelectRealmIdx = -1;
                realmFinder.isChallenge = false;

                Setup(SeniaPlayerData.instance.CurrentAreaID);
            }
            else {
                if(areaDicTable[currentAreaID].category == AreaCategory.boss_towertop ||
                    areaDicTable[currentAreaID].category == AreaCategory.boss_bgm) {
                    Debug.LogError("boss_towertop: currentAreaID=" + currentAreaID);
                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                    SeniaPlayerData.instance.CurrentAreaID = currentAreaID - 1;

                    SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
                    UpdateMobHpBar(false);
                    DestroyCurrentBattleMob();
                    Setup(SeniaPlayerData.instance.CurrentAreaID);
                }
                else {
                    // Once a boss jump is already pending, a second retire does nothing. This
                    // stops the retreat sequence from being queued twice.
                    if(SeniaPlayerData.instance.CanJumpToBossArea) {
                        Debug.LogError("CanJumpToBossArea == true");
                        return;
                    }
                    SeniaPlayerData.instance.CurrentAreaID = currentAreaID - 1;
                    SeniaPlayerData.instance.CanJumpToBossArea = true;
                    EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, new object[] { false });
                    EventManager.instance.SendEvent(EventManager.EventID.OnEnableRealmBtn, new object[] { true });
                    EventManager.instance.SendEvent(EventManager.EventID.BattleCharacterDie);
                    EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
                    Timing.RunCoroutine(State_GotoPrevAreaPos());
                }

            }
        }
    }

    void OnBattleContinueBoss(params object[] args)
    {
        EventManager.instance.SendEvent(EventManager.EventID.PlayParticle, new object[] { "CFXM3_ResurrectionLight_Circle" });
        // Restores full HP and re-enables attacks before the other listeners hear about the
        // continue.
        characterControllerBase.battleHP = characterControllerBase.battleHPMax;
        UpdateCharacterHpBar(true);
        canAttackMob = true;

        EventManager.instance.SendEvent(EventManager.EventID.BattleCharacterContinue);
        RankingManager.instance.SetCounterContinue();
    }

    void OnClickMenuUiRetireBoss(params object[] args)
    {
        // Retiring is ignored while a skill runs. The UI events go out before the category check,
        // so the buttons update on both branches.
        if(isSkillAttackMob) {
            return;
        }

        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableRetireBossBtn, new object[] { false });
        EventManager.instance.SendEvent(EventManager.EventID.OnEnableRealmBtn, new object[] { true });
        EventManager.instance.SendEvent(EventManager.EventID.BattleCharacterDie);
        EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);

        SeniaPlayerData.instance.CurrentAreaID = currentAreaID - 1;
        SeniaPlayerData.instance.CanJumpToBossArea = true;

        if(areaDicTable[currentAreaID].category == AreaCategory.boss_towertop ||
            areaDicTable[currentAreaID].category == AreaCategory.boss_bgm) {
            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
            UpdateMobHpBar(false);
            DestroyCurrentBattleMob();
            Setup(SeniaPlayerData.instance.CurrentAreaID);
        }
        else {
            Timing.RunCoroutine(State_GotoPrevAreaPos());
        }

    }

    void OnBattleFadeInOutEffect(params object[] args)
    {
        // A fade starts only while the fade image is inactive, so fades cannot overlap.
        if(!imageFadeinout.gameObject.activeSelf) {
            Timing.RunCoroutine(StartImageFadeInOutEffect().CancelWith(gameObject));
        }
    }

    void OnBattleMobFlee(params object[] args)
    {
        // Shares the isShowMobDie guard with the fairy kill path, so a mob that has already died
        // cannot also flee.
        if(isShowMobDie) {
            Debug.LogError("OnBattleMobFlee: BattleMobDieType=" + BattleMobDieType.Flee);
            return;
        }
        Debug.Log("!! BattleScene OnBattleMobFlee ===================");
        isShowMobDie = true;
        Timing.RunCoroutine(State_ShowMobDie(BattleMobDieType.Flee).CancelWith(gameObject));
    }

    void OnUpdatePartnerTotalAtk(params object[] args)
    {
        currentParnerTotalAtk = 0;
        float partnerTotalAtk = 0f;
        // Adds up the scaled attack of every owned partner: 100 × 1.2 + 50 × 1.0 = 170. The sum is
        // truncated only once, after the loop.
        for(int i = 0; i < SeniaPlayerData.instance.ListPartnerData.Count; i++) {
            SeniaPartnerData seniaPartnerData = SeniaPlayerData.instance.ListPartnerData[i];
            PartnerData partnerData = partnerTable[seniaPartnerData.id];
            partnerTotalAtk += partnerRankupTable.GetPartnerAtk(seniaPartnerData.rank, partnerData.star) * partnerData.atkmod;
        }
        currentParnerTotalAtk = (int)partnerTotalAtk;
    }

    void OnUpdateSkillRune(params object[] args)
    {
        SkillData skillData = args[0] as SkillData;
        if(skillData == null) {
            return;
        }

        // Each case handles one skill slot and resets that slot's flags whenever the rune type
        // differs, so swapping runes removes the old effect.
        switch(skillData.skillid) {
            case 0:
                if(skillData.rune_effect_type == RuneEffectType.skill02_chain_skill01) {
                    Debug.LogWarning("閃光連斬發動期間可以連鎖發動幻影突擊，連鎖後幻影突擊必定爆擊並增加 200% 傷害");
                    enableSkill02ChainSkill01 = true;
                }
                else {
                    enableSkill02ChainSkill01 = false;
                }
                break;
            case 1:
                if(skillData.rune_effect_type == RuneEffectType.skill01_chain_skill02) {
                    Debug.LogWarning("幻影突擊發動期間可以連鎖發動閃光連斬，連鎖後閃光連斬技能動作加速");
                    enableSkill01ChainSkill02 = true;
                }
                else {
                    enableSkill01ChainSkill02 = false;
                }

                if(skillData.rune_effect_type == RuneEffectType.cri_cooldown_skill4) {
                    Debug.LogWarningFormat("閃光連斬-爆能覺醒：技能發動期間每次爆擊使永恆覺醒的冷卻降低{0}秒", skillData.rune_value);
                    criCoolDownSkill4Time = skillData.rune_value;
                }
                else {
                    criCoolDownSkill4Time = 0f;
                }

                break;
            case 2:

                break;
            case 3:
                if(skillData.rune_effect_type == RuneEffectType.max_mp) {
                    Debug.LogWarning("被動：魔力上限提高 10 點，每秒恢復 5 點魔力。");
                    characterControllerBase.MaxTp = CharacterControllerBase.DEFAULT_MAX_TP + 10;
                    // Kills the old regeneration coroutine before starting a new one, so
                    // re-equipping never runs two at once.
                    Timing.KillCoroutines(coroutineStartRevertMp);
                    coroutineStartRevertMp = Timing.RunCoroutine(State_CharacterRevertMP((int)skillData.rune_value));             
                }
                else {
                    characterControllerBase.MaxTp = CharacterControllerBase.DEFAULT_MAX_TP;
                    Timing.KillCoroutines(coroutineStartRevertMp);
                }
                // The new max TP is sent whether or not the rune applies, so the UI also reflects
                // a reset.
                EventManager.instance.SendEvent(EventManager.EventID.UpdateMaxTp, characterControllerBase.MaxTp);
                if(skillData.rune_effect_type == RuneEffectType.sub_atkpen) {
                    Debug.LogWarning("被動：使夥伴的攻擊速度加快 1 秒。");
                    subAtkPen = skillData.rune_value;
                }
                else {
                    subAtkPen = 0f;
                }

                if(skillData.rune_effect_type == RuneEffectType.cri_sub_cooldown_time) {
                    Debug.LogWarningFormat("被動：普攻爆擊可以使幻影突擊、閃光連斬的冷卻時間降低{0}秒", skillData.rune_value);
                    criSubCooldownTime = skillData.rune_value;
                }
                else {
                    criSubCooldownTime = 0f;
                }

                break;
        }
    }

    void OnSettingsEnableMoonMoon(params object[] args)
    {
        // args is either [state] or [state, isTutorial]. The tutorial form sets only
        // tutorialMoonMoon.
        bool isTutorial = false;
        if(args.Length > 1) {
            isTutorial = (bool)args[1];
        }

        if(isTutorial) {
            tutorialMoonMoon = (bool)args[0];
        }
        else {
            bool state = false;
            // A false first argument still ends up enabled when the stored setting is 1, which is
            // also its default: args {false} with no saved setting gives state true. Even then,
            // enableMoonMoon follows the player's MoonMoon value.
            if(args.Length == 1 && (bool)args[0]) {
                state = true;
            }
            else if(PlayerPrefs.GetInt("senia_settings_moonmoon", 1) == 1) {
                state = true;

            }
            if(state) {
                enableMoonMoon = SeniaPlayerData.instance.MoonMoon;
            }
            else {
                enableMoonMoon = false;
            }
        }
    }

    void OnSetCurrentPartner(params object[] args)
    {
        // Stops the partner attack loop and moves the old model out before loading the new
        // partner. This ensures that no loop runs against a missing model.
        if(coroutineStatePartnerAttackMob.IsValid) {
            Timing.KillCoroutines(coroutineStatePartnerAttackMob);
            coroutineStatePartnerAttackMob = new CoroutineHandle();
        }

        if(currentPartnerAnimController != null) {
            currentPartnerAnimController.Moveout(false);
            currentPartnerAnimController = null;
        }

        if(SeniaPlayerData.instance.CurrentPartnerID == 0) {
            currentPartnerData = null;
        }
        else {
            SeniaPartnerData seniaPartnerData = SeniaPlayerData.instance.ListPartnerData.Find((x) => {
                return x.id == SeniaPlayerData.instance.CurrentPartnerID;
            });
            if(seniaPartnerData != null) {
                int partnerId = seniaPartnerData.id;
                currentPartnerData = partnerTable[partnerId];
                // Writes the owned rank onto the entry taken from partnerTable.
                currentPartnerData.battleRank = seniaPartnerData.rank;

                // The model loads asynchronously. The attack loop restarts only in the load
                // callback, after the model has been parented under partnerOffset.
                ResourceManager.instance.LoadGameObject<PartnerAnimController>("BattlePartner/" + currentPartnerData.model,
                    obj => {
                        partnerOffset.localPosition = tmpPartnerOffsetPos;
                        currentPartnerAnimController = obj;
                        currentPartnerAnimController.transform.SetParent(partnerOffset, worldPositionStays: false);
                        if(!coroutineStatePartnerAttackMob.IsValid) {
                            coroutineStatePartnerAttackMob = Timing.RunCoroutine(State_PartnerBuffAttackMob());
                        }
                    },
                    null
                );
            }
        }
    }

    void OnStartCountdownAdsChest(params object[] args)
    {
        // The IsValid check keeps the countdown coroutine to one instance.
        if(!coroutineStartCountdownAdsChest.IsValid) {
            coroutineStartCountdownAdsChest = Timing.RunCoroutine(StartCountdownAdsChest());
        }
    }

    public void ChangeToHomeTopScene()
    {
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);
        Timing.RunCoroutine(ToChapterBattleSceneLoadingCoroutine("HomeTop"));
    }

    /// <summary>
    /// Animator state hashes are computed once here instead of on every lookup.
    /// </summary>
    static readonly int HASH_ANIM_COIN_0 = Animator.StringToHash("anim_coin_0");
    static readonly int HASH_ANIM_COIN_1 = Animator.StringToHash("anim_coin_1");
    static readonly int HASH_ANIM_COIN_2 = Animator.StringToHash("anim_coin_2");


    void UpdateHometopSetting(int nowAreadId, bool isEd=false)
    {

        // Advances the highest cleared area and applies auto-switched background or character
        // preferences. Boss tower-top and realm-change areas are not recorded unless isEd is true.
        if(SeniaPlayerData.instance.ClearAreaMaxId < nowAreadId || isEd == true)
        {
             if(!isEd )
             {
                  if (areaDicTable.ContainsKey(nowAreadId))
                  {
                      if (areaDicTable[nowAreadId].category == AreaCategory.boss_towertop ||
                          areaDicTable[nowAreadId].category == AreaCategory.realm_changearea)
                      {
                          return;
                      }
                  }
             }
             
            SeniaPlayerData.instance.ClearAreaMaxId = nowAreadId;


            List<IndexSetData> autoDataList = indexSetTable.GetAutoSwitchDataList(nowAreadId);
            for (var i = 0; i < autoDataList.Count; i++)
            {
                var item = autoDataList[i];

                if (item.type == IndexSetTable.IndexSetType.background)
                {
                    PlayerPrefs.SetInt(PLAYER_PREFS_BG_ID, item.id);
                }
                else
                {
                    PlayerPrefs.SetInt(PLAYER_PREFS_CHARA_ID, item.id);
                }
            }
        }
        else
        {
            // When the stored maximum is one of the skipped categories, it is overwritten with
            // nowAreadId even if that ID is lower: a stored max of 210 (tower top) with a current
            // area of 205 becomes 205.
            if (areaDicTable.ContainsKey(SeniaPlayerData.instance.ClearAreaMaxId ))
            {
                if (areaDicTable[SeniaPlayerData.instance.ClearAreaMaxId].category == AreaCategory.boss_towertop ||
                  areaDicTable[SeniaPlayerData.instance.ClearAreaMaxId].category == AreaCategory.realm_changearea)
                {
                    SeniaPlayerData.instance.ClearAreaMaxId = nowAreadId;
                }
            }
            else
            {
                // An unknown stored maximum is replaced by the current area, but only when that
                // area exists and is not one of the skipped categories.
                if (areaDicTable.ContainsKey(nowAreadId) == true)
                {
                    if (areaDicTable[nowAreadId].category == AreaCategory.boss_towertop ||
                     areaDicTable[nowAreadId].category == AreaCategory.realm_changearea)
                    {
                        return;
                    }
                    SeniaPlayerData.instance.ClearAreaMaxId = nowAreadId;
                }
            }

        }

    }

    void OnStartCheckTutorialEvent(params object[] args)
    {
        TutorialManager.TUTORIAL_STATE state = (TutorialManager.TUTORIAL_STATE)args[0];

        // Only the ATTACK tutorial state changes canAttackMob. args[1] supplies the new value.
        if(state != TutorialManager.TUTORIAL_STATE.ATTACK) return;

        canAttackMob = (bool)args[1];
    }

    private void SetupOpeningMovie(MoviePlayerUI ui)
    {
        // The callback runs when the movie finishes. It moves to the next area ID only if the
        // table holds one, then returns to the home scene and re-enables the back button.
        ui.Setup(() =>
        {
            Debug.Log("===OP END===");
            // 最後一關開場直接跳下一關第一關
            if (areaDicTable.ContainsKey(currentAreaID + 1))
            {
                SeniaPlayerData.instance.CurrentAreaID += 1;
                SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
            }
            ChangeToHomeTopScene();
            UIManager.instance.StopUseBackBtn = false;
        });
    }
}
