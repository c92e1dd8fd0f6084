/*
 * Boss attack loop that starts the boss-battle tutorial and then, once per aspd seconds while
 * attacking and not paused or stopped, fires one of three attack triggers chosen at random.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;


public class BattleBoss_Fairy02 : BattleBossBase
{
	//-------------------------------
	// Custom function
	//-------------------------------
    protected static readonly int HASH_IS_ATK2 = Animator.StringToHash("isAtk2");
    protected static readonly int HASH_IS_ATK3 = Animator.StringToHash("isAtk3");


    protected override IEnumerator<float> StartAtk()
	{
		int atkType = 0;


        MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.BOSS_BATTLE));

        while (isAttack == true)
		{
			if (isPauseAttack == true) // 사망 연기
			{
			}
			else
			{
				yield return Timing.WaitForSeconds(aspd); // 기본 공속대로 공격한다.

				// A pause that begins during the aspd wait holds the attack here until it lifts,
				// and the attack then fires right away.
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

				// Integer Random.Range excludes 3, so atkType is 0, 1 or 2, each about a third of
				// the time. A value of 2 falls to the else branch.
				atkType = Random.Range(0, 3);
                if(atkType == 0)
                { 
                    animator.SetTrigger(HASH_IS_ATK); // 공격 애니메이션을 실행시킨다.
                }
                else if(atkType == 1)
                {
                    animator.SetTrigger(HASH_IS_ATK2); // 공격 애니메이션을 실행시킨다.
                }
                else
                {
                    animator.SetTrigger(HASH_IS_ATK3); // 공격 애니메이션을 실행시킨다.
                }


			}

			// Yielding a frame on every pass keeps the loop from spinning while isPauseAttack
			// holds.
			yield return Timing.WaitForOneFrame;
		}
	}

    protected override void OnBattleMobDieEvent(params object[] args)
    {
        isSkillKill = false;
    }

}
