/*
 * Boss that enters a defensive counter stance as its health falls through bands. Each hit goes
 * through CalculateDamage and then UpdateBossState. Falling into a lower band plays the skill
 * animation, whose end event OnAnimSkillEnd turns defense on. While defending, hits deal a tenth
 * of their damage, and every tenth counted hit launches the StartAtk2 counterattack. A damage
 * skill of 0 breaks the stance.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

public class BattleBoss_Counter01 : BattleBossBase
{
    private const string BOSS_STATE_MSG_COUNTER = "BOSS_STATE_MSG_COUNTER";

    private bool isDefenseState;
    private bool isSkillBreak;
    private Boss_HP_State currentHpState;
    private float HP_PERCENT75;
    private float HP_PERCENT30;
    private int counterCount;

    protected MovementEffects.CoroutineHandle coroutineStartAtk2;
    protected static readonly int HASH_SKILL = Animator.StringToHash("skill");
    protected static readonly int HASH_INTERRUPT = Animator.StringToHash("interrupt");

    private bool isSkillPlaying;
    private bool isAtk2;

    // =============================
    // Unity Function

    public override void Start()
    {
        base.Start();

        isDefenseState = false;
        currentHpState = Boss_HP_State.HP_100;
        // Thresholds are captured from hp once at Start: hp 1000 gives 750 and 300.
        HP_PERCENT75 = (float)hp * 0.75f;
        HP_PERCENT30 = (float)hp * 0.3f;
    }

    public override int CalculateDamage(int damage)
    {
        if (isDefenseState)
        {
            // The cast truncates, so 25 damage becomes 2 and anything under 10 becomes 0.
            damage = (int)((float)damage * 0.1f);
        }

        currentHp -= damage;
        UpdateBossState();
       
        return damage; //데미지 다시반환
    }

    protected override IEnumerator<float> StartAtk()
    {
        while (true == isAttack)
        {
            if (isSkillPlaying == true || isDefenseState == true || isPauseAttack == true)
            {
            }
            else
            {
                yield return Timing.WaitForSeconds(aspd); // 기본 공속대로 공격한다.

                // 멈춤 상태인지 확인한다.
                if (IsStopAttack() == true) // 멈춤 상태라면
                {
                    break; // 탈출한다.
                }

                // Flags are checked again because a skill, defense or pause can begin during the
                // wait.
                if (isSkillPlaying == false && isDefenseState == false && isPauseAttack == false) // 스킬동안은 공격을 멈춘다
                { 
                    animator.SetTrigger(HASH_IS_ATK); // 공격 애니메이션을 실행시킨다.
                }
                
            }

            yield return Timing.WaitForOneFrame;
        }
    }


    protected override void OnBattleSkillStart(params object[] args)
    {
        base.OnBattleSkillStart(args);

        int damageSkill = (int)args[0];

        // 방어 수비태세일때 공격을 하면 스킬을 취소시킨다.
        if (isDefenseState == true && damageSkill == 0)
        {
            isDefenseState = false;
            isSkillBreak = true;
            EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
            return;
        }

    }


    private void UpdateBossState()
    {


        Boss_HP_State hpState = Boss_HP_State.HP_100;

        // On the killing hit, only the state changes; no skill, interrupt or counter starts.
        if (currentHp <= 0)
        {
            currentHpState = Boss_HP_State.HP_0;
            return;
        }
        else if (currentHp <= HP_PERCENT30)
        {
            hpState = Boss_HP_State.HP_30;
        }
        else if (currentHp <= HP_PERCENT75)
        {
            hpState = Boss_HP_State.HP_75;
        }

        // While the counterattack runs, hits neither count toward the next counter nor move the hp
        // band.
        if (isAtk2 == true)
        {
            return;
        }

        counterCount++;

        // The enum orders HP_0 < HP_30 < HP_75 < HP_100, so this fires only on entering a lower
        // band, once per band.
        if (hpState < currentHpState)
        {
            currentHpState = hpState;
            if (isDefenseState == false && isSkillPlaying == false)
            {
                isSkillBreak = false;
                isSkillPlaying = true;
                animator.Play(HASH_SKILL);
            }
                
        }
        else if (isSkillBreak == true)
        {
            isSkillBreak = false;
            animator.Play(HASH_INTERRUPT);
        }
        else if (counterCount >= 10 && counterCount % 10 == 0 && isDefenseState == true)
        {

            if (coroutineStartAtk2.IsValid == true)
            {
                MovementEffects.Timing.KillCoroutines(coroutineStartAtk2);
            }

            coroutineStartAtk2 = MovementEffects.Timing.RunCoroutine(StartAtk2());

        }
    }




    /// <summary>
    /// isAtk2 stays set until the animation event OnAnimAtk2End clears it. Damage is atk scaled by
    /// a factor between 0.9 and 1.1; for example, atk 100 gives 90 to 110.
    /// </summary>
    private IEnumerator<float> StartAtk2()
    {
        // 공격애니메이션 시작
        isAtk2 = true;
        animator.SetTrigger(HASH_IS_ATK);

        // 애니메이션이 히트어택에 들어왔을때 가바르자
        // 애니메이션이 탈진될때쯤 대미지 계산 이벤트가 호출 되니깐 ㄱㄱ
        yield return Timing.WaitForSeconds(0.8f);

        if (IsStopAttack() == false)
        {
            float atkRandomOffset = Random.Range(0.9f, 1.1f);
            EventManager.instance.SendEvent(EventManager.EventID.BattleBossAtk, atk * atkRandomOffset); // 보스 대미지 계산 이벤트 호출
        }

    }

    protected override void OnBattleMobDieEvent(params object[] args)
    {
    }

    public override void OnDestroy()
    {
        MovementEffects.Timing.KillCoroutines(coroutineStartAtk2);
        MovementEffects.Timing.KillCoroutines(coroutineStartAtk);
        EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
        base.OnDestroy();
    }


    /// <summary>
    /// Animation event at the end of the skill. isSkillPlaying clears only in the UI callback, so
    /// normal attacks stay held until then.
    /// </summary>
    public void OnAnimSkillEnd()
    {
        counterCount = 0;
        isDefenseState = true;

        UIManager.instance.OpenUI<BossSkillEffectUI>("UI/ui_boss_skill_effect", (comp) => {
            comp.Setup(LocalizationManager.instance.GetString(BOSS_STATE_MSG_COUNTER), null);
            isSkillPlaying = false;
        });

    }


    public void OnAnimAtk2End()
    {
        isAtk2 = false;
    }
    




    private enum Boss_HP_State
    {
        HP_0 = 0,
        HP_30,
        HP_75,
        HP_100
    }

}
