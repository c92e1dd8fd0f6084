/*
 * Boss that mixes regular attacks with a charged smash: after three regular attacks the next cycle
 * charges for ChargeTime, then deals atk times MagnifyingPower with about ten percent spread
 * either way. A charge is interrupted when a battle skill whose first argument is 0 ends while
 * charging, or when any other skill ends while charging with the boss at zero HP. An interrupted
 * charge deals nothing. isCharing carries this state between the attack loop and the skill events.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class BattleBoss_Smash01 : BattleBossBase
{	
	protected static readonly int HASH_IS_SKILL = Animator.StringToHash("isSkill");
	protected static readonly int HASH_IS_SMASH = Animator.StringToHash("isSmash");
	protected static readonly int HASH_IS_INTERRUPT = Animator.StringToHash("isInterrupt");

	/// <summary>
	/// Regular attacks needed before a charge; StartCharge resets the counter once it reaches this
	/// value.
	/// </summary>
	private const int useSkillFlag = 3;
	private const string BOSS_STATE_MSG_SMASH = "BOSS_STATE_MSG_SMASH";
	private int attackCount;
	private bool isCharing;
	private int skillflag = -1;
	public float ChargeTime = 5f;
	public float MagnifyingPower = 3f;

	protected override IEnumerator<float> StartAtk()
	{
		while(isAttack)
		{
			if (!isPauseAttack && StartCharge())
			{
				yield return Timing.WaitForSeconds(aspd);
				if (IsStopAttack()) {
					break;
				}
				SetChargeState(true);
				animator.SetBool(HASH_IS_SKILL, true);
				UIManager.instance.OpenUI<BossSkillEffectUI>("UI/ui_boss_skill_effect", delegate (BossSkillEffectUI comp) {
					comp.Setup(LocalizationManager.instance.GetString(BOSS_STATE_MSG_SMASH), null);
				});
				yield return Timing.WaitForSeconds(ChargeTime);
				if (IsStopAttack()) {
					break;
				}
				// False here means a skill end interrupted the charge during the wait, so the
				// smash is skipped.
				if(isCharing) {
					animator.SetTrigger(HASH_IS_SMASH);
					// The delay lets the smash animation play before the hit is sent; e.g. atk
					// 100, roll 0.95 and power 3 send 285.
					yield return Timing.WaitForSeconds(0.6f);
					float factor = UnityEngine.Random.Range(0.9f, 1.1f);
					EventManager.instance.SendEvent(EventManager.EventID.BattleBossAtk, new object[]{(atk * factor * MagnifyingPower)});				
					SetChargeState(false);
				}
				animator.ResetTrigger(HASH_IS_HIT);
				animator.SetBool(HASH_IS_SKILL, false);
			} 
			else if(!isPauseAttack)
			{
				yield return Timing.WaitForSeconds(aspd);
				if (IsStopAttack()) {
					break;
				}

				animator.SetTrigger(HASH_IS_ATK);
				attackCount++;
			}
			yield return Timing.WaitForOneFrame;
		}
	}

	private bool StartCharge()
	{
		if (attackCount >= useSkillFlag)
		{
			attackCount = 0;
			return true;
		}
		return false;
	}

	private void SetChargeState(bool p_isCharing)
	{
		// Repeated calls with the same value do nothing, so the close event is sent only when
		// charging actually stops.
		if (isCharing == p_isCharing)
		{
			return;
		}		
		isCharing = p_isCharing;
		if(isCharing == false)
		{
			EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
		}
	}

	protected override void OnBattleSkillStart(params object[] args)
	{
		skillflag = -1;
		base.OnBattleSkillStart(args);
		// The skill's first argument decides in OnBattleSkillEnd whether a running charge is
		// interrupted.
		skillflag = (int)args[0];
	}

	protected override void OnBattleSkillEnd(params object[] args){	
		base.OnBattleSkillEnd();
		if(skillflag == 0 && isCharing == true ) {
			animator.SetBool(HASH_IS_SKILL, false);
			animator.SetTrigger(HASH_IS_INTERRUPT);
			SetChargeState(false);
			EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
		} else if( skillflag != 0 && isCharing == true && currentHp <= 0) {
			animator.SetBool(HASH_IS_SKILL, false);
			animator.SetTrigger(HASH_IS_INTERRUPT);
			SetChargeState(false);
		}
	}

	protected override void OnBattleMobDieEvent(params object[] args){
		
	}

	public override void OnDestroy(){
		// Closes the skill effect UI, which may still be open from a charge.
		EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
		base.OnDestroy();
		Timing.KillCoroutines(coroutineStartAtk);
	}
}
