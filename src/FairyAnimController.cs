/*
 * Runs a fairy that cycles on its own between hidden and shown. After a random hidden time it
 * plays the move-in clip and enables its button, stays for a random time, then moves out and
 * starts over. Each step is a MovementEffects coroutine that sets currentFairyState first and,
 * after each wait, chains the next step only if the state is still the one it set, so ShowFairy,
 * HideFairy, Attack or StartSkill can take over by changing the state. Attack and skill both end
 * by restarting the hidden-to-shown loop. The AnimEvent handlers forward attacks, camera shakes,
 * particles, sounds and healing to EventManager and SoundManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class FairyAnimController : MonoBehaviour
{
    /// <summary>
    /// Hashed once per instance so Play takes an int instead of hashing the state name on every
    /// call.
    /// </summary>
    private readonly int HASH_FAIRY_MOVE_IN = Animator.StringToHash("anim_fairy_move_in");
    private readonly int HASH_FAIRY_MOVE_OUT = Animator.StringToHash("anim_fairy_move_out");
    private readonly int HASH_FAIRY_ATK = Animator.StringToHash("anim_fairy_atk");

    public Animator animatorFairy;
    public SpriteRenderer srFairy;
    public SpriteRenderer srWing;
    public SpriteRenderer srPotion;
    public GameObject goButton;
    
    /// <summary>
    /// Hide covers both the fully hidden wait and the move-in clip; Show is set only once the fairy
    /// is in place with its button enabled.
    /// </summary>
    private enum FairyState
    {
        Hide,
        Show,
        Atk,
        Skill,
    }

    private FairyState currentFairyState;


    private bool isBreakWaitAnimEvent;
    /// <summary>
    /// WaitAnimEvent clears this at the start of each wait, so an event recorded before the wait
    /// begins does not count.
    /// </summary>
    private List<BattleAnimEvent> receivedAnimAtkEvent = new List<BattleAnimEvent>();

    /// <summary>
    /// Handles are kept so KillAllCoroutines can stop whichever step is running.
    /// </summary>
    private MovementEffects.CoroutineHandle coroutineHandleStartHideToShowFairy;
    private MovementEffects.CoroutineHandle coroutineHandleStartShowToHideFairy;
    private MovementEffects.CoroutineHandle coroutineHandleStartHideFairy;
    private MovementEffects.CoroutineHandle coroutineHandleStartAttack;
    private MovementEffects.CoroutineHandle coroutineHandleDebugWaitForSeconds;




    /// <summary>
    /// Acts only while hidden. The loop is killed and restarted, so the fairy still waits its
    /// random hidden time before moving in rather than appearing at once.
    /// </summary>
    public void ShowFairy()
    {
        if (currentFairyState == FairyState.Hide)
        {
            // Stops any pending step so two loops never run side by side.
            KillAllCoroutines();
            coroutineHandleStartHideToShowFairy = MovementEffects.Timing.RunCoroutine(StartHideToShowFairy());
        }
    }

    /// <summary>
    /// Only from Show, so a fairy that is attacking, using a skill or still moving in is left
    /// alone.
    /// </summary>
    public void HideFairy()
    {
        if (currentFairyState == FairyState.Show)
        {
            coroutineHandleStartHideFairy = MovementEffects.Timing.RunCoroutine(StartHideFairy());
        }
    }

    /// <summary>
    /// Returns false unless the fairy is shown, so callers can tell whether the attack started. The
    /// pending show-to-hide step is not killed; after its wait it sees the Atk state and chains
    /// nothing.
    /// </summary>
    public bool Attack()
    {
        if (currentFairyState == FairyState.Show)
        {
            coroutineHandleStartAttack = MovementEffects.Timing.RunCoroutine(StartAttack());
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the coroutine body for the caller to run. Fades the fairy sprite out over 0.2 s;
    /// after 0.25 s it resets all three sprites and plays the named clip from its start. After
    /// 0.733 s more, the hidden-to-shown loop restarts unless something else has changed the state
    /// in the meantime.
    /// </summary>
    public IEnumerator<float> StartSkill(string p_skillAnim)
    {
        KillAllCoroutines();

        currentFairyState = FairyState.Skill;
        goButton.SetActive(false);
        LeanTween.alpha(srFairy.gameObject, 0, 0.2f);

        yield return MovementEffects.Timing.WaitForSeconds(0.25f);

        // Color.white also puts alpha back to 1, undoing the fade on srFairy.
        srFairy.color = Color.white;
        srWing.color = Color.white;
        srPotion.color = Color.white;
        animatorFairy.Play(p_skillAnim, 0, 0);

        yield return MovementEffects.Timing.WaitForSeconds(0.733f);

        if (currentFairyState == FairyState.Skill)
        {
            coroutineHandleStartHideToShowFairy = MovementEffects.Timing.RunCoroutine(StartHideToShowFairy());
        }
    }

    IEnumerator<float> StartHideToShowFairy()
    {
        currentFairyState = FairyState.Hide;

        var fairyRandomHideTime = SeniaDefineScriptableObject.instance.fairyRandomHideTime;
        // Random float in the configured range, scaled by the player's factor and truncated toward
        // zero. For example, range 4..8 picking 6.7 with factor 0.5 gives 3.35, so 3 seconds.
        var waitTime = (int) (Random.Range(fairyRandomHideTime.x, fairyRandomHideTime.y) *
                              SeniaPlayerData.instance.fairyHideTimeFactor);
        // Counted down in one-second steps by DebugWaitForSeconds; the stored handle lets
        // KillAllCoroutines cut the wait short.
        coroutineHandleDebugWaitForSeconds = MovementEffects.Timing.RunCoroutine(DebugWaitForSeconds(waitTime));
        yield return MovementEffects.Timing.WaitUntilDone(coroutineHandleDebugWaitForSeconds);


        // Checked after every wait so a loop that another step has overtaken stops here.
        if (currentFairyState == FairyState.Hide)
        {
            animatorFairy.Play(HASH_FAIRY_MOVE_IN, 0, 0);
            yield return MovementEffects.Timing.WaitForSeconds(2);

            // The button appears only after the 2 s move-in, while the state is still Hide.
            goButton.SetActive(true);

            if (currentFairyState == FairyState.Hide)
            {
                // Show is entered inside StartShowToHideFairy, not here.
                coroutineHandleStartShowToHideFairy = MovementEffects.Timing.RunCoroutine(StartShowToHideFairy());
            }
        }
    }

    IEnumerator<float> StartShowToHideFairy()
    {
        currentFairyState = FairyState.Show;

        var fairyRandomAppearTime = SeniaDefineScriptableObject.instance.fairyRandomAppearTime;
        // Both bounds are truncated to int first, and integer Random.Range excludes its upper
        // bound. With 3 and 6 the fairy stays 3, 4 or 5 seconds.
        var waitTime = Random.Range((int) fairyRandomAppearTime.x, (int) fairyRandomAppearTime.y);
        
        coroutineHandleDebugWaitForSeconds = MovementEffects.Timing.RunCoroutine(DebugWaitForSeconds(waitTime));
        yield return MovementEffects.Timing.WaitUntilDone(coroutineHandleDebugWaitForSeconds);

        if (currentFairyState == FairyState.Show)
        {
            // State and button change before the move-out clip, so Attack can no longer start
            // while the fairy is leaving.
            currentFairyState = FairyState.Hide;
            goButton.SetActive(false);
            animatorFairy.Play(HASH_FAIRY_MOVE_OUT, 0, 0);
            yield return MovementEffects.Timing.WaitForSeconds(2.133f);

            if (currentFairyState == FairyState.Hide)
            {
                coroutineHandleStartHideToShowFairy = MovementEffects.Timing.RunCoroutine(StartHideToShowFairy());
            }
        }
    }

    /// <summary>
    /// Leaves the fairy hidden with no next step chained, so the cycle resumes only through
    /// ShowFairy.
    /// </summary>
    IEnumerator<float> StartHideFairy()
    {
        currentFairyState = FairyState.Hide;
        goButton.SetActive(false);

        animatorFairy.Play(HASH_FAIRY_MOVE_OUT, 0, 0);

        yield return MovementEffects.Timing.WaitForSeconds(2.133f);
    }

    /// <summary>
    /// The button goes away for the attack. After the wait, the loop restarts from hidden unless
    /// another step changed the state.
    /// </summary>
    IEnumerator<float> StartAttack()
    {
        currentFairyState = FairyState.Atk;

        goButton.SetActive(false);
        animatorFairy.Play(HASH_FAIRY_ATK, 0, 0);

        yield return MovementEffects.Timing.WaitForSeconds(3.866f);

        if (currentFairyState == FairyState.Atk)
        {
            coroutineHandleStartHideToShowFairy = MovementEffects.Timing.RunCoroutine(StartHideToShowFairy());
        }
    }

    private float debugWaitTime = 0;

    /// <summary>
    /// Waits whole seconds until the counter reaches zero or below: 3 gives three waits, and 0 or a
    /// negative value returns at once. The counter is a field, so only one countdown's remaining
    /// time is stored at a time.
    /// </summary>
    IEnumerator<float> DebugWaitForSeconds(float waitTime)
    {
        debugWaitTime = waitTime;
        while (debugWaitTime > 0)
        {
            yield return MovementEffects.Timing.WaitForSeconds(1);
            debugWaitTime--;
        }
    }

    /// <summary>
    /// Waits frame by frame until animEvent is found and removed from receivedAnimAtkEvent, until
    /// BreakWaitAnimEvent raises the break flag, or until about 10 seconds of frame time pass,
    /// which logs an error. The caller is not told which of these ended the wait.
    /// </summary>
    IEnumerator<float> WaitAnimEvent(BattleAnimEvent animEvent)
    {
        isBreakWaitAnimEvent = false;
        float maxWaitTime = 10;
        receivedAnimAtkEvent.Clear();
        while (!receivedAnimAtkEvent.Remove(animEvent))
        {
            if (isBreakWaitAnimEvent)
            {
                Debug.Log("BreakWaitAnimEvent");
                isBreakWaitAnimEvent = false;
                break;
            }

            maxWaitTime -= Time.deltaTime;
            if (maxWaitTime <= 0)
            {
                Debug.LogError("WaitAnimEvent: maxWaitTime, animEvent=" + animEvent);
                break;
            }

            yield return MovementEffects.Timing.WaitForOneFrame;
        }
    }


    /// <summary>
    /// Clears any recorded events and raises the flag that a running WaitAnimEvent checks on its
    /// next frame.
    /// </summary>
    IEnumerator<float> BreakWaitAnimEvent()
    {
        receivedAnimAtkEvent.Clear();
        isBreakWaitAnimEvent = true;
        yield return MovementEffects.Timing.WaitForOneFrame;
    }

    private void OnDestroy()
    {
        KillAllCoroutines();
    }

    /// <summary>
    /// The countdown is killed along with the steps, since no step is left to wait on it.
    /// </summary>
    private void KillAllCoroutines()
    {
        MovementEffects.Timing.KillCoroutines(coroutineHandleDebugWaitForSeconds);

        MovementEffects.Timing.KillCoroutines(coroutineHandleStartHideToShowFairy);
        MovementEffects.Timing.KillCoroutines(coroutineHandleStartShowToHideFairy);
        MovementEffects.Timing.KillCoroutines(coroutineHandleStartHideFairy);
        MovementEffects.Timing.KillCoroutines(coroutineHandleStartAttack);
    }


    #region AnimEvent

    /// <summary>
    /// Both attack handlers send BattleFairyAttack with the clip's float. The only difference is
    /// the third argument: true here, false in OnAnimAtkNoSp.
    /// </summary>
    public void OnAnimAtk(float factor)
    {
        EventManager.instance.SendEvent(EventManager.EventID.BattleFairyAttack, factor, true);
    }

    public void OnAnimAtkNoSp(float factor)
    {
        EventManager.instance.SendEvent(EventManager.EventID.BattleFairyAttack, factor, false);
    }


    /// <summary>
    /// Empty bodies give clip events of these names a receiver, so they do nothing when fired.
    /// </summary>
    public void OnAnimMoveIn()
    {
    }

    public void OnAnimMoveOut()
    {
    }

    public void OnAnimFadeout()
    {
    }

    /// <summary>
    /// Logs an error whenever it fires and sends nothing.
    /// </summary>
    public void OnAnimSkill()
    {
        Debug.LogError("OnAnimSkill沒有功能");
    }

    /// <summary>
    /// The remaining handlers pass their single argument straight to EventManager or SoundManager
    /// without checks.
    /// </summary>
    public void OnAnimShakeCamera(ShakeCameraParam shakeCameraParam)
    {
        EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, shakeCameraParam);
    }

    public void OnAnimPlayParticle(string particleName)
    {
        EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
    }

    public void OnAnimStopParticle(string particleName)
    {
        EventManager.instance.SendEvent(EventManager.EventID.StopParticle, particleName);
    }

    public void OnAnimPlaySound(string soundName)
    {
        SoundManager.instance.PlaySound(soundName);
    }

    public void OnAnimRecoverHp()
    {
        EventManager.instance.SendEvent(EventManager.EventID.BattleFairyRecoverHp);
    }

    #endregion
}
