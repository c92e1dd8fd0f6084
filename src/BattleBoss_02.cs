/*
 * Runs a boss whose damage taken depends on a NORMAL, DEFENSE or BREAK stance, changed by HP bands
 * and player skills. CalculateDamage scales damage by the stance, subtracts it and calls
 * UpdateBossState. Entering a new HP band at 80% or 30% of hp starts StartDefenseState unless the
 * boss is in BREAK. A type 0 skill used during DEFENSE is flagged by OnBattleSkillStart and turns
 * into a ten-second BREAK on the next hit that stays within the band. StartAtk triggers the attack
 * animation every aspd seconds, except during BREAK, a skill effect or a pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class BattleBoss_02 : BattleBossBase {
    private enum Boss_State {
        NORMAL,
        DEFENSE,
        BREAK,
    }

    private enum Boss_HP_State {
        HP_0,
        HP_30,
        HP_80,
        HP_100,
    }

    protected static readonly int HASH_IS_DEFENSE = Animator.StringToHash("isDefense");
    protected static readonly int HASH_IS_REVERT = Animator.StringToHash("isRevert");
    protected static readonly int HASH_BREAK = Animator.StringToHash("break");
    /// <summary>
    /// Localization key for the message shown in the skill effect UI when DEFENSE starts.
    /// </summary>
    private const string BOSS_STATE_MSG_DEFENSE = "BOSS_STATE_MSG_DEFENSE";

    private Boss_State currentState;
    private Boss_HP_State currentHpState;
    private float hpPercent80;
    private float hpPercent30;
    private bool isShowSkillEffect = false;
    /// <summary>
    /// Set by a type 0 skill during DEFENSE; UpdateBossState consumes it on the next hit that does
    /// not change the HP band.
    /// </summary>
    private bool isSkillBreak = false;
    private CoroutineHandle coroutineHandleStartBreakState;
    private CoroutineHandle coroutineHandleStartDefenseState;

    public override void Start() {
        base.Start();
        this.currentState = Boss_State.NORMAL;
        this.currentHpState = Boss_HP_State.HP_100;
        // With hp 1000 the bands switch at 800 and 300.
        this.hpPercent80 = hp * 0.8f;
        this.hpPercent30 = hp * 0.3f;
    }

    public override int CalculateDamage(int damage) {
        // While a break skill is flagged, its damage passes unscaled, even in DEFENSE.
        if (isSkillBreak) {

        }
        else {
            switch (currentState) {
                case Boss_State.DEFENSE:
                    // DEFENSE keeps 10%, truncated toward zero, so 25 becomes 2 and 9 becomes 0;
                    // BREAK doubles damage.
                    damage = (int)((float)damage * 0.1f);
                    break;
                case Boss_State.BREAK:
                    damage = damage * 2;
                    break;
            }
        }
        this.currentHp -= damage;
        UpdateBossState();

        return damage;
    }

    protected override IEnumerator<float> StartAtk() {
        while (isAttack) {
            // Checked both before and after the aspd wait, so a stance change or pause during the
            // wait cancels that attack.
            if (isShowSkillEffect || currentState == Boss_State.BREAK || isPauseAttack) {
                yield return Timing.WaitForOneFrame;
                continue;
            }

            yield return Timing.WaitForSeconds(aspd);
            if (isShowSkillEffect || currentState == Boss_State.BREAK || isPauseAttack) {
                yield return Timing.WaitForOneFrame;
                continue;
            }

            if (IsStopAttack()) break;
            animator.SetTrigger(HASH_IS_ATK);
            yield return Timing.WaitForOneFrame;
        }

        // Closes the boss skill effect UI once the loop exits.
        EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
    }

    protected override void OnBattleSkillStart(params object[] args) {
        base.OnBattleSkillStart(args);
        // args[0] must be a boxed int; the unboxing cast throws otherwise.
        int skillType = (int)args[0];
        if (skillType == 0 && currentState == Boss_State.DEFENSE) {
            isSkillBreak = true;
        }
    }

    private void UpdateBossState() {
        // Defaults to HP_100 when currentHp is above 80%.
        Boss_HP_State state = Boss_HP_State.HP_100;
        // At zero HP it records HP_0 and returns, so neither DEFENSE nor BREAK can start.
        if (currentHp <= 0) {
            this.currentHpState = Boss_HP_State.HP_0;
            return;
        }
        else if (currentHp <= hpPercent30) {
            state = Boss_HP_State.HP_30;
        }
        else if (currentHp <= hpPercent80) {
            state = Boss_HP_State.HP_80;
        }

        // A band change takes priority; because the break check is the else branch, a hit that
        // crosses a band leaves isSkillBreak pending.
        if (this.currentHpState != state) {
            this.currentHpState = state;
            if (this.currentState != Boss_State.BREAK) {
                coroutineHandleStartDefenseState = Timing.RunCoroutine(StartDefenseState());
            }
        }
        else if (isSkillBreak && currentState == Boss_State.DEFENSE) {
            this.isSkillBreak = false;
            EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
            coroutineHandleStartBreakState = Timing.RunCoroutine(StartBreakState());
        }
    }

    IEnumerator<float> StartDefenseState() {
        // Starts the skill break tutorial alongside the stance change.
        MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.SKILL_BREAK));
        this.currentState = Boss_State.DEFENSE;
        animator.SetTrigger(HASH_IS_DEFENSE);

        UIManager.instance.OpenUI<BossSkillEffectUI>("UI/ui_boss_skill_effect", (comp) => {
            // Closing the effect clears isShowSkillEffect so StartAtk can continue.
            comp.Setup(LocalizationManager.instance.GetString(BOSS_STATE_MSG_DEFENSE, false), () => {
                this.isShowSkillEffect = false;
            });
        }, UIManager.TransferEffect.NONE, false);

        yield return Timing.WaitForOneFrame;
    }

    IEnumerator<float> StartBreakState() {
        this.currentState = Boss_State.BREAK;
        animator.Play(HASH_BREAK);
        // After ten seconds the boss returns to NORMAL only if it is still in BREAK, and plays the
        // revert trigger only while alive.
        yield return Timing.WaitForSeconds(10.0f);
        if (currentState == Boss_State.BREAK) {
            this.currentState = Boss_State.NORMAL;
            if (this.currentHp > 0) {
                animator.SetTrigger(HASH_IS_REVERT);
            }
        }
    }

    public override void OnDestroy() {
        base.OnDestroy();
        Timing.KillCoroutines(coroutineHandleStartBreakState);
        Timing.KillCoroutines(coroutineHandleStartDefenseState);
    }

    /// <summary>
    /// Replaces the base die handling and only clears isSkillKill.
    /// </summary>
    protected override void OnBattleMobDieEvent(params object[] args) {
        this.isSkillKill = false;
    }
}
