/*
 * Basic boss that triggers one attack animation every aspd seconds while not paused, holding any
 * attack that comes due during a pause until the pause ends.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

public class BattleBoss_Slime01 : BattleBossBase
{
	protected static readonly int HASH_ATK = Animator.StringToHash("atk");

	protected override IEnumerator<float> StartAtk()
	{
		while (isAttack) {
			if (!isPauseAttack) {
				yield return Timing.WaitForSeconds(aspd);
				while (isPauseAttack) {
					yield return Timing.WaitForOneFrame;
				}
				if (IsStopAttack()) {
					break;
				}
				animator.SetTrigger(HASH_IS_ATK);
			}
			yield return Timing.WaitForOneFrame;
		}
	}
}
