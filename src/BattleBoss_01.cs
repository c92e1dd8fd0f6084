/*
 * Drives a boss mob that periodically sends a boss attack event and raises a damage-blocking shell
 * when its HP drops into a new band. Start derives the 70% and 30% HP thresholds, starts the
 * StartAtk loop and subscribes four event handlers; OnDestroy kills the loop and unsubscribes the
 * same four. CalculateDamage lowers currentHp and calls UpdateBossState, which raises the shell
 * and starts the skill effect whenever the band changes. The shell blocks damage and hit
 * animations until any battle skill starts, while isShowSkillEffect, set by the skill effect and
 * by partner attacks, holds back attacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class  BattleBoss_01 : BattleMobData {
    private enum Boss_State {
        HP_0,
        HP_5,
        HP_30,
        HP_70,
        HP_100
    }

    /// <summary>
    /// Hashed once so StartShowSkillEffect can play the skill animation state without hashing the
    /// name on every call.
    /// </summary>
    private static readonly int HASH_BOSS01_SKILL = Animator.StringToHash("anim_boss01_skill");

    private float hpPercent70;
    private float hpPercent30;
    private float hpPercent5;
    /// <summary>
    /// Raised only by UpdateBossState on a band change; while true, CalculateDamage returns 0 and
    /// OnBattleMobHitEvent skips the hit trigger.
    /// </summary>
    private bool isShellActivate;
    private Boss_State currentState;
    private Boss_State currentShellState;
    private CoroutineHandle coroutineStartAtk;
    /// <summary>
    /// Pause flag shared by the skill effect and partner attacks: set by StartShowSkillEffect and
    /// OnPartnerAttackStart, cleared by OnSkillEffectFinish and OnPartnerAttackEnd.
    /// </summary>
    private bool isShowSkillEffect = false;
    /// <summary>
    /// Cleared when a battle character dies, which ends StartAtk at its next check;
    /// OnBattleCharacterContinue sets it again and restarts the loop.
    /// </summary>
    private bool isAttack = true;

    public override void Start() {
        Debug.LogError("舊版姑菇王AI, 不再使用");
        base.Start();
        // Thresholds are fractions of max hp, for example hp 1000 gives 700 and 300.
        this.hpPercent70 = hp * 0.7f;
        this.hpPercent30 = hp * 0.3f;
        this.currentState = Boss_State.HP_100; 
        this.currentShellState = Boss_State.HP_100;
        coroutineStartAtk = Timing.RunCoroutine(StartAtk());
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleCharacterDie, OnBattleCharacterDie);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleCharacterContinue, OnBattleCharacterContinue);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattlePartnerAttackStart, OnPartnerAttackStart);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattlePartnerAttackEnd, OnPartnerAttackEnd);
    }

    public override void OnDestroy() {
        base.OnDestroy();
        Timing.KillCoroutines(coroutineStartAtk);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleCharacterDie, OnBattleCharacterDie);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleCharacterContinue, OnBattleCharacterContinue);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattlePartnerAttackStart, OnPartnerAttackStart);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattlePartnerAttackEnd, OnPartnerAttackEnd);
    }

    protected override void OnBattleMobHitEvent(params object[] args) {
        // No hit animation while the shell is up or once the boss is at zero HP.
        if (!isShellActivate && currentHp > 0) {
            animator.SetTrigger(HASH_IS_HIT);
        }
    }

    public override int CalculateDamage(int damage) {
        // A shielded hit leaves currentHp untouched and reports 0, so it can never move the boss
        // into a new band.
        if (isShellActivate) {
            return 0;
        }
        this.currentHp -= damage;
        UpdateBossState();
        return damage;
    }

    protected override void OnBattleSkillStart(params object[] args) {
        base.OnBattleSkillStart(args);
        // Any skill start breaks the shell, whatever the skill type.
        if (isShellActivate) {
            this.isShellActivate = false;
        }
    }

    private void OnBattleCharacterDie(params object[] args) {
        this.isAttack = false;
    }

    private void OnBattleCharacterContinue(params object[] args) {
        this.isAttack = true;
        // A fresh loop is needed because the death event made the previous one exit.
        coroutineStartAtk = Timing.RunCoroutine(StartAtk());
    }

    IEnumerator<float> StartAtk() {
        // Each pass waits aspd seconds; if an effect is showing, it waits one frame and starts
        // over, so the boss waits another full aspd before attacking.
        while (isAttack) {
            yield return Timing.WaitForSeconds(aspd);
            if (isShowSkillEffect) {
                yield return Timing.WaitForOneFrame;
                continue;
            }

            // Checked again after each wait, because a character death or the boss dying can
            // happen during the wait.
            if (!isAttack || currentHp <= 0) break;
            yield return Timing.WaitForSeconds(0.5f);
            if (!isAttack || currentHp <= 0) break;

            // Attack power is scaled by a random factor of ±10%, so atk 100 sends a value between
            // 90 and 110.
            float factor = UnityEngine.Random.Range(0.9f, 1.1f);
            EventManager.instance.SendEvent(EventManager.EventID.BattleBossAtk, atk * factor);
            yield return Timing.WaitForOneFrame;
        }
    }

    /// <summary>
    /// Picks a band from currentHp: at or below 30% gives HP_30, at or below 70% gives HP_70, above
    /// 70% leaves currentState as it is, and zero only logs. With hp 1000, a hit to 650 moves
    /// HP_100 to HP_70 and raises the shell; a later hit to 640 stays in HP_70 and raises nothing.
    /// </summary>
    private void UpdateBossState() {
        // 1. 判斷狀態
        if (currentHp <= 0) {
            Debug.LogError("mob is dead, don't activate shell");
        }
        else if (currentHp <= hpPercent30) {
            currentState = Boss_State.HP_30;
        }
        else if (currentHp <= hpPercent70) {
            currentState = Boss_State.HP_70;
        }
        // 2. 判斷是否有狀態改變
        if (currentState != currentShellState) {
            currentShellState = currentState;
            this.isShellActivate = true;
            Timing.RunCoroutine(StartShowSkillEffect());
        }
        Debug.Log("UpdateBossHpState: currentState=" + currentState.ToString());
    }

    IEnumerator<float> StartShowSkillEffect() {
        this.isShowSkillEffect = true;

        // The callback runs once the UI is open: it passes OnSkillEffectFinish so attacks resume
        // when the effect ends, then plays the skill animation.
        UIManager.instance.OpenUI<BossSkillEffectUI>("UI/ui_boss_skill_effect", (comp) => {
            comp.Setup("skill name", OnSkillEffectFinish);
            animator.Play(HASH_BOSS01_SKILL);
        }, UIManager.TransferEffect.NONE, false);

        yield return Timing.WaitForOneFrame;
    }

    private void OnSkillEffectFinish() {
        this.isShowSkillEffect = false;
    }

    public void OnAnimInstantiateParticle(string particleName) {
    }

    public void OnPartnerAttackStart(params object[] args) {
        this.isShowSkillEffect = true;
    }

    public void OnPartnerAttackEnd(params object[] args) {
        this.isShowSkillEffect = false;
    }
}
