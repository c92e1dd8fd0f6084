/*
 * Boss that guards hits while in idle1 until a defense-break skill drops the guard for
 * idle2BackTime seconds. OnBattleSkillStart records the skill id. CalculateDamage reads it to
 * scale damage, then UpdateBossState acts on it and resets it for the break and the phantom
 * counter. A phantom counter freezes those reactions for 1.3 seconds. A single skill-effect UI
 * opened in Start shows or hides the matching message.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;


public class BattleBoss_Rita01 : BattleBossBase
{
	//--------------------------------------------------------------------------------

	private const string BOSS_RITA_SKILL = "BOSS_RITA_SKILL";
	private const string BOSS_RITA_SKILL_2 = "BOSS_RITA_SKILL_2";

	/// <summary>
	/// Multiplier for guarded hits: with 0, guarded hits deal nothing; with 0.2, a 50-damage hit
	/// deals 10.
	/// </summary>
	public float damageDefensePercent = 0; // 방어 퍼센트
	public float idle2BackTime = 30f;


	protected static readonly int	HASH_IS_BACK					= Animator.StringToHash("isBack");
	protected static readonly int 	HASH_IS_IDLE_1					= Animator.StringToHash("isIdle1");
	protected static readonly int 	HASH_PHANTOM_COUNTER			= Animator.StringToHash("PhantomCounter");
	protected static readonly int 	HASH_BREAK						= Animator.StringToHash("anim_RitaBoss_break");

	        

	/// <summary>
	/// -1 means no skill recorded; other values are compared with BossSkillEffectUI.DAMAGE_SKILL.
	/// </summary>
	private int damageSkill = -1;
	private bool isIdle1;
	private int counterCount;
	private bool isPhantomCounter; // 팬텀 카운터중

    
    private MovementEffects.CoroutineHandle coroutineStartIdle2; // idle2 코루틴
    private MovementEffects.CoroutineHandle coroutineStartPhantomCounter; // 팬텀 카운터 코루틴

    private BossSkillEffectUI bossSkillEffectUI;
    
    //--------------------------------------------------------------------------------
    // Unity Function
    //--------------------------------------------------------------------------------

	public override void Start()
	{
        base.Start();
        isIdle1 = true;

        // The UI arrives through a callback and starts hidden, and the field stays null until that
        // callback runs.
        UIManager.instance.OpenUI<BossSkillEffectUI>("UI/ui_boss_skill_effect", (comp) =>
        {
            bossSkillEffectUI = comp;
            bossSkillEffectUI.Hide();
        });
    }


    public override int CalculateDamage(int damage)
    {
        if( isIdle1 == true) // 아이들1일 경우
        {
            // Only -1, phantom counter and defense are guarded. Any other recorded skill lets full
            // damage through, even in idle1.
            if(damageSkill == -1 || damageSkill == (int)BossSkillEffectUI.DAMAGE_SKILL.PHANTOM_COUNTER
                || damageSkill == (int)BossSkillEffectUI.DAMAGE_SKILL.DEFENSE) // 방어중일때
            {
                damage = (int)((float)damage * damageDefensePercent);
            }
        }

        currentHp -= damage;

        UpdateBossState(damage);

        return damage; //데미지 다시반환

    }

    protected override IEnumerator<float> StartAtk()
    {
        while (true == isAttack)
        {
            // A paused or stopped boss just skips that swing and waits another aspd, without
            // leaving the loop.
            yield return Timing.WaitForSeconds(aspd); // 기본 공속대로 공격한다.

            // 멈춤 상태인지 확인한다.
            if (isPauseAttack == false && IsStopAttack() == false)
            {
                animator.SetTrigger(HASH_IS_ATK); // 공격 애니메이션을 실행시킨다.
            }
        }
    }

    protected override void OnBattleSkillStart(params object[] args)
    {
        base.OnBattleSkillStart(args);
        damageSkill = (int)args[0];

        if(damageSkill == (int)BossSkillEffectUI.DAMAGE_SKILL.DEFENSE_BREAK)
        {
            bossSkillEffectUI.Hide();
        }

    }


    private void UpdateBossState(int damage)
    {
        // Once the death animation has played, or during a phantom counter, hits leave the
        // animations and the recorded skill untouched.
        if (isDieAnimPlayed == true)
        {
            return;
        }


        if (isPhantomCounter == true) // 팬텀 카운터중일때 암것도 하지마!
        {
            return;
        }


        // Returning here skips the hit reaction for the countering hit.
        if (damageSkill == (int)BossSkillEffectUI.DAMAGE_SKILL.PHANTOM_COUNTER) // 팬텀 카운터
        {
            damageSkill = -1;
            isPhantomCounter = true;
            animator.Play(HASH_PHANTOM_COUNTER);
            coroutineStartPhantomCounter = MovementEffects.Timing.RunCoroutine(StartPhantomCounter());
            return;
        }
        else if (damageSkill == (int)BossSkillEffectUI.DAMAGE_SKILL.DEFENSE_BREAK)
        {
            damageSkill = -1;
            isIdle1 = false;
            animator.SetBool(HASH_IS_IDLE_1, false);
            animator.ResetTrigger(HASH_IS_BACK); // 혹시 모를 오작동을 방지하기 위해서 백 어택을 없에준다.
            animator.Play(HASH_BREAK);
            coroutineStartIdle2 = MovementEffects.Timing.RunCoroutine(StartIdle2());

        }

        // Guarded hits truncated to 0 play no hit reaction.
        if( damage > 0) // 대미지가 있을때만
        {
            animator.SetTrigger(BattleMobData.HASH_IS_HIT);
        }
    }


	// 몬스터가 idle 2로 돌아오는 시간이 흐른 후에
	private IEnumerator<float> StartIdle2()
	{
        // After idle2BackTime seconds (30 by default), the boss re-enters the guard and shows the
        // guard message again.
        yield return Timing.WaitForSeconds(idle2BackTime);

        isIdle1 = true;
        animator.SetBool(HASH_IS_IDLE_1, true);
        animator.SetTrigger(HASH_IS_BACK); // 뒤로 돌아가는 애니메이션 실행
        bossSkillEffectUI.Show(LocalizationManager.instance.GetString(BOSS_RITA_SKILL));
    }


	// 팬텀 카운터 이벤트
	private IEnumerator<float> StartPhantomCounter()
	{
        // After 1.3 seconds, UpdateBossState reacts again and the message matching the guard state
        // is restored.
        bossSkillEffectUI.Show(LocalizationManager.instance.GetString(BOSS_RITA_SKILL_2));


        yield return Timing.WaitForSeconds(1.3f);

        isPhantomCounter = false;

        if(isIdle1 == true)
        {
            bossSkillEffectUI.Show(LocalizationManager.instance.GetString(BOSS_RITA_SKILL));
        }
        else
        {
            bossSkillEffectUI.Hide();
        }
    }


    public override void OnAnimMobShow()
    {
        base.OnAnimMobShow();

        // The message is skipped if the UI callback from Start has not run yet.
        if (bossSkillEffectUI)
        {
            bossSkillEffectUI.Show(LocalizationManager.instance.GetString(BOSS_RITA_SKILL));
        }
    }

    protected override void OnBattleMobDieEvent(params object[] args)
    {
       
    }

    protected override void OnBattleMobHitEvent(params object[] args)
    {
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        MovementEffects.Timing.KillCoroutines(coroutineStartAtk);
        MovementEffects.Timing.KillCoroutines(coroutineStartIdle2);
        MovementEffects.Timing.KillCoroutines(coroutineStartPhantomCounter);
        // The skill UI was opened by this boss in Start, so it is closed here along with the
        // coroutines.
        if(null != bossSkillEffectUI.gameObject)
        {
            UIManager.instance.CloseUI(bossSkillEffectUI.gameObject);
        }
        
    }

}
