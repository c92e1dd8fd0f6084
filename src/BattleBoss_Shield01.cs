/*
 * Boss that raises a damage-blocking shield the first time its HP drops into each lower band (90%,
 * 60%, 30% of hp). While shielded, hits deal no damage but each one lowers a shield counter, and
 * when the counter runs out the shield breaks with an interrupt animation. If the StartSpell timer
 * ends first, the boss heals by a tenth of hp, capped at its starting HP, and ResetShield raises a
 * new shield sized for its current band. Attacks wait while the shield is up, and the
 * BreakShieldUI opened in Start shows the counter.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class BattleBoss_Shield01 : BattleBossBase
{
	protected static readonly int HASH_SKILL = Animator.StringToHash("skill");
	protected static readonly int HASH_IS_SPELL = Animator.StringToHash("isSpell");
	protected static readonly int HASH_INTERRUPT = Animator.StringToHash("interrupt");

	/// <summary>
	/// Ordered so higher HP bands compare greater; UpdateBossState relies on this to detect a drop
	/// with a greater-than check.
	/// </summary>
	private enum Boss_HP_State {
		HP_0=0,
		HP_30,
		HP_60,
		HP_90,
		HP_100
	};
	private const string BOSS_STATE_MSG_SHIELD = "BOSS_STATE_MSG_SHIELD";
	public int shieldCount_0 = 20;
	public int shieldCount_1 = 30;
	public int shieldCount_2 = 40;
	public float spellTime = 5f;
	private bool isShieldState = false;
	private Boss_HP_State currentHpState;
	private int revertHp;
	/// <summary>
	/// Bands that have already raised a shield, so damage raises a shield at most once per band.
	/// </summary>
	private List<Boss_HP_State> triggeredHpState = new List<Boss_HP_State>();
	private int currentShieldCount;
	private float HP_PERCENT90 ;
	private float HP_PERCENT60 ;
	private float HP_PERCENT30 ;
	private BreakShieldUI breakShieldUI;
	private int currentHp_MAX;
	private CoroutineHandle coroutineStartSpell;

	public override void Start()
	{
		base.Start();
		isShieldState = false;
		// Starting HP is the heal cap, while the band thresholds and heal amount come from hp;
		// e.g. hp 1000 gives thresholds 900, 600 and 300 and a heal of 100.
		currentHp_MAX = currentHp;
		currentHpState = Boss_HP_State.HP_100;
		revertHp = (int)(hp * 0.1f);
		HP_PERCENT90 = hp * 0.9f;
		HP_PERCENT60 = hp * 0.6f;
		HP_PERCENT30 = hp * 0.3f;
		UIManager.instance.OpenUI<BreakShieldUI>("UI/ui_breakShield", delegate (BreakShieldUI ui)
		{
			breakShieldUI = ui;
			breakShieldUI.Setup(spellTime);
			breakShieldUI.DisableUI();
		});
	}

	public override int CalculateDamage(int damage)
	{
		if (isShieldState)
		{
			// Shielded hits are zeroed but still reach UpdateBossState, which lowers the shield
			// counter.
			damage = 0;
			animator.SetTrigger(HASH_IS_HIT);
		}
		currentHp -= damage;
		UpdateBossState();
		return damage;
	}

	protected override IEnumerator<float> StartAtk()
	{
		while (isAttack) {
			// Attacks are held while shielded or paused, and the condition is checked again every
			// frame.
			if (!isShieldState && !isPauseAttack) {
				yield return Timing.WaitForSeconds(aspd);
				if (IsStopAttack()) {
					break;
				}
				animator.SetTrigger(HASH_IS_ATK);
			}
			yield return Timing.WaitForOneFrame;
		}
	}

	private void UpdateBossState()
	{
		Boss_HP_State newHpState = Boss_HP_State.HP_100;
		// Returns before touching the shield counter, so a killing blow neither raises nor breaks
		// a shield.
		if (currentHp <= 0)
		{
			currentHpState = Boss_HP_State.HP_0;
			return ;
		}
		else if (currentHp <= HP_PERCENT30)
		{
			newHpState = Boss_HP_State.HP_30;
		}
		else if (currentHp <= HP_PERCENT60)
		{
			newHpState = Boss_HP_State.HP_60;
		}	
		else if (currentHp <= HP_PERCENT90)
		{
			newHpState = Boss_HP_State.HP_90;
		}
		
		// Counts down on every non-lethal hit; StartSpell sets the value again whenever a shield
		// goes up.
		currentShieldCount--;
		if (currentShieldCount > 0)
		{
			breakShieldUI.OnUpdateShieldValue(currentShieldCount);
		}

		// Example: with thresholds 900/600/300, HP falling from 950 to 850 moves HP_100 to HP_90
		// and raises a shield unless HP_90 is already listed.
		if (currentHpState > newHpState)
		{
			currentHpState = newHpState;
			if (triggeredHpState.Contains(currentHpState))
			{
				Debug.Log("已發動過的護盾不會再次發動: currentHpState=" + currentHpState);
			}
			else
			{
				triggeredHpState.Add(currentHpState);
				isShieldState = true;
				animator.Play(HASH_SKILL);
				// Kills any earlier spell timer so only one StartSpell runs.
				if (coroutineStartSpell.IsValid)
				{
					Timing.KillCoroutines(coroutineStartSpell);
				}
				coroutineStartSpell = Timing.RunCoroutine(StartSpell(currentHpState));
			}
		}
		else if (isShieldState && currentShieldCount <= 0)
		{
			isShieldState = false;
			animator.Play(HASH_INTERRUPT);
			breakShieldUI.DisableUI();
		} 	
	}

	private void ResetShield()
	{
		breakShieldUI.DisableUI();
		// Recomputes the band from current HP, which may have risen after the heal, before
		// restarting the spell.
		if(currentHp > HP_PERCENT90)
		{
			currentHpState = Boss_HP_State.HP_100;
		}
		else if (currentHp > HP_PERCENT60)
		{
			currentHpState = Boss_HP_State.HP_90;
		}	
		else if (currentHp > HP_PERCENT30)
		{
			currentHpState = Boss_HP_State.HP_60;
		}	
		else if (currentHp > 0)
		{
			currentHpState = Boss_HP_State.HP_30;
		}
		coroutineStartSpell = Timing.RunCoroutine(StartSpell(currentHpState));
	}

	private IEnumerator<float> StartSpell(Boss_HP_State tmpHpState)
	{
		// HP_100 and HP_90 share the first counter; the lower bands use their own counts, which
		// default to more hits.
		switch (tmpHpState)
		{
			case Boss_HP_State.HP_100:
			case Boss_HP_State.HP_90:
				currentShieldCount = shieldCount_0;
				break;
			case Boss_HP_State.HP_60:
				currentShieldCount = shieldCount_1;
				break;
			case Boss_HP_State.HP_30:
				currentShieldCount = shieldCount_2;
				break;	
			default:
				Debug.LogError("StartSpell: tmpHpState=" + tmpHpState);
				break;
		}
		breakShieldUI.ActiveUI(currentShieldCount);
		UIManager.instance.OpenUI<BossSkillEffectUI>("UI/ui_boss_skill_effect", delegate (BossSkillEffectUI comp)
		{
			comp.Setup(LocalizationManager.instance.GetString(BOSS_STATE_MSG_SHIELD), null);
		});
		yield return Timing.WaitForSeconds(spellTime);
		// Reached only if the counter did not run out in time; the heal is capped at starting HP,
		// e.g. 950 plus 100 becomes 1000 with a cap of 1000.
		if (isShieldState)
		{
			if ((currentHp + revertHp) > currentHp_MAX)
			{
				currentHp = currentHp_MAX;
			}
			else
			{
				currentHp += revertHp;
			}
			// Asks listeners to refresh the HP bar, passing true and this boss.
			EventManager.instance.SendEvent(EventManager.EventID.UpdateMobHpSlider, new object[]{true ,this});
			ResetShield();
		}
		yield break;
	}


	/// <summary>
	/// Empty override replaces the inherited die handling for this boss.
	/// </summary>
	protected override void OnBattleMobDieEvent(params object[] args){
		
	}

	public override void OnDestroy(){
		Timing.KillCoroutines(coroutineStartSpell);
		Timing.KillCoroutines(coroutineStartAtk);
		// The UI is assigned in the OpenUI callback, so it may still be null here.
		if(breakShieldUI != null)
		{
			breakShieldUI.OnClickCloseBtn();
		}
		base.OnDestroy();
	}

}
