/*
 * Boss that runs away when a countdown expires. Start sets the countdown from fleeTime, broadcasts
 * it and launches a coroutine that ticks once a second, rebroadcasting the remaining time on each
 * tick. When the count reaches zero, the boss is marked as fled, its hp is zeroed, a flee event is
 * sent and the flee animation plays. From then on Update skips the base update. OnDestroy
 * broadcasts a false flag so listeners can drop the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

/// <summary>
/// 도망치는 보스
/// </summary>
public class BattleBoss_05: BattleMobData
{

    protected static readonly int HASH_FLEE = Animator.StringToHash("flee");
    

    [Tooltip("도망가기까지의 시간(초)")]
    public float fleeTime = 20;
    private float fleeCountdownTime;
    private bool isFlee;


    //-------------------------------
    // Unity function
    //-------------------------------
    public override void Start()
	{
		base.Start();
        fleeCountdownTime = fleeTime;

        // 몬스터가 도망갈떄까지 남은 시간을 넘겨준다.
        EventManager.instance.SendEvent(EventManager.EventID.BattleMobFleeTime, true, fleeCountdownTime);

        // 일정 시간이 지나면 Boss가 도망가게끔 코루틴을 실행시킨다
        Timing.RunCoroutine(StartCountdownFleeTime());
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        EventManager.instance.SendEvent(EventManager.EventID.BattleMobFleeTime, false);
    }

    /// <summary>
    /// 일정시간 이후에 도망가는 처리를 한다.
    /// </summary>
    /// <returns></returns>
    private IEnumerator<float> StartCountdownFleeTime()
    {
        while (currentHp > 0)
        {
            yield return Timing.WaitForSeconds(1);

            // Ends the loop if the object compares as null or was killed during the one-second
            // wait, so a dead boss never flees.
            if (this == null || currentHp <= 0)
            {
                break;
            }

            // With the default of 20, the flee fires on the twentieth tick, about twenty seconds
            // after Start.
            fleeCountdownTime--;
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobFleeTime, true, fleeCountdownTime);

            if (fleeCountdownTime <= 0)
            {
                isFlee = true;
                currentHp = 0; // 사망처리
                EventManager.instance.SendEvent(EventManager.EventID.BattleMobFlee);
                animator.Play(HASH_FLEE);
                break;
            }
        }
    }
   

    protected override void Update()
    {
        if (isFlee == false)
        {
            base.Update();
        }

    }
}
