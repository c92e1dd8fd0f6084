/*
 * Base behaviour for battle bosses: it starts an attack coroutine on Start, restarts it on
 * re-enable and on continue events, and keeps two flags that subclass attack loops poll. isAttack
 * ends the loop: it is cleared on character death or destroy and set again on continue.
 * isPauseAttack holds attacks during skills and partner attacks, and is cleared once the show
 * animation plays. Events registered in Start are unregistered in OnDestroy, and an aspd of -1
 * means no attack coroutine is started.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

public class BattleBossBase : BattleMobData {
	protected static readonly int HASH_IS_ATK = Animator.StringToHash("isAtk");
	protected CoroutineHandle coroutineStartAtk;
	protected bool isAttack = true;
	/// <summary>
	/// Starts true so no attack fires before OnAnimMobShow clears it.
	/// </summary>
	protected bool isPauseAttack = true;
	public Vector3 realmUiOffset;

	public override void Start()
	{
		base.Start();
		// An aspd of -1 marks a boss with no timed attack, so no coroutine is started.
		if (aspd != -1)
		{
			coroutineStartAtk = Timing.RunCoroutine(StartAtk());
		}
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleCharacterDie, OnBattleCharacterDie);
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleCharacterContinue, OnBattleCharacterContinue);
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillEnd, OnBattleSkillEnd);
		EventManager.instance.RegisterEvent(EventManager.EventID.BattlePartnerAttackStart, OnPartnerAttackStart);
		EventManager.instance.RegisterEvent(EventManager.EventID.BattlePartnerAttackEnd, OnPartnerAttackEnd);
	}

	public override void OnDestroy(){
		base.OnDestroy();
		isAttack = false;
		EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleCharacterDie, OnBattleCharacterDie);
		EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleCharacterContinue, OnBattleCharacterContinue);
		EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleSkillEnd, OnBattleSkillEnd);
		EventManager.instance.UnRegisterEvent(EventManager.EventID.BattlePartnerAttackStart, OnPartnerAttackStart);
		EventManager.instance.UnRegisterEvent(EventManager.EventID.BattlePartnerAttackEnd, OnPartnerAttackEnd);
	}

	public override void SetEnable(bool enable){
		base.SetEnable(enable);
		if (enable)
		{
			if (aspd != -1)
			{
				coroutineStartAtk = Timing.RunCoroutine(StartAtk());
			}
		}
		else
		{
			// Disabling kills the running attack loop; re-enabling starts a fresh one rather than
			// resuming the old one.
			Timing.KillCoroutines(coroutineStartAtk);
		}
	}

	protected virtual void OnBattleCharacterDie(params object[] args){
		isAttack = false;
	}

	protected virtual void OnBattleCharacterContinue(params object[] args){
		isAttack = true;
		// The old handle is killed first so a continue does not leave a second loop running beside
		// the new one.
		Timing.KillCoroutines(coroutineStartAtk);
		if (aspd != -1)
		{
			coroutineStartAtk = Timing.RunCoroutine(StartAtk());
		}
	}
	
	protected override void OnBattleSkillStart(params object[] args){		
		base.OnBattleSkillStart(args);
		isPauseAttack = true;
	}
	
	protected virtual void OnBattleSkillEnd(params object[] args){
		isPauseAttack = false;
	}

	protected virtual void OnPartnerAttackStart(params object[] args){
		isPauseAttack = true;
	}

	protected virtual void OnPartnerAttackEnd(params object[] args){
		isPauseAttack = false;
	}
	
	/// <summary>
	/// Placeholder that logs an error and ends after one frame; each boss subclass supplies its own
	/// attack loop.
	/// </summary>
	protected virtual IEnumerator<float> StartAtk(){
		Debug.LogError("StartAtk: 每個boss攻擊方式不同, 複寫此method");
		yield return Timing.WaitForOneFrame;
	}

	public bool IsStopAttack()
	{
		// Returns true when attacks were stopped or HP is gone, and also asks the boss skill
		// effect UI to close, so callers can break out of their loop right after a wait.
		if (isAttack == false || currentHp <= 0)
		{
			EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
			return true;
		}		
		return false;
	}

	public override void OnAnimMobShow()
	{
		base.OnAnimMobShow();
		isPauseAttack = false;
	}

	public void OnAnimMobAtkMultiple(float factor)
	{
		// Random spread of about ten percent either way; e.g. atk 100, roll 1.05 and factor 2 send
		// 210 as the hit value.
		float atkIntermittent = UnityEngine.Random.Range(0.9f, 1.1f);
		float finalFactor = atk * atkIntermittent * factor;
		if (atk < 1)
		{
			atk = 1;
		}
		EventManager.instance.SendEvent(EventManager.EventID.BattleBossAtk, new object[]{finalFactor});
	}
}
