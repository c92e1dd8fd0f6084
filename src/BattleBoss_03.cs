/*
 * Boss attack loop that starts the boss-battle tutorial, then fires the attack trigger once every
 * aspd seconds while isAttack holds. It waits out pauses and leaves the loop when IsStopAttack
 * reports a stop.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;


public class BattleBoss_03 : BattleBossBase
{
    protected static readonly int HASH_ATK = Animator.StringToHash("atk");


	protected override IEnumerator<float> StartAtk()
	{
		MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.BOSS_BATTLE));

		while (isAttack == true)
		{
			if (isPauseAttack == true) // 사망 연기
			{
			}
			else
			{
				yield return Timing.WaitForSeconds(aspd); // 기본 공속대로 공격한다.

				while (true == isPauseAttack) // 공격이 휴식상태인 경우
				{
					yield return Timing.WaitForOneFrame;
					continue;
				}

				// 멈춤 상태인지 확인한다.
				if (IsStopAttack() == true) // 멈춤 상태라면
				{
					break; // 탈출한다.
				}

				animator.SetTrigger(HASH_IS_ATK); // 공격 애니메이션을 실행시킨다.
			}

			// Yielding a frame on every pass keeps the empty paused branch from spinning without
			// giving up control.
			yield return Timing.WaitForOneFrame;
		}
	}

    protected override void OnBattleMobDieEvent(params object[] args)
    {
        isSkillKill = false;
    }
}
