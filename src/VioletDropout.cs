/*
 * A Violet pickup that reuses the CoinDropout flow: Setup stores the amount, FlyToTarget tweens
 * the object to the collection point, and arrival sends the amount through UpdateVioletAmount.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class VioletDropout : CoinDropout
{
    public override void Setup(long getSP, GameObjectPoolData goData)
    {
        sp = getSP;
    }

    public override void FlyToTarget()
    {
        Animator animator = GetComponent<Animator>();
        // The Animator is disabled so it cannot overwrite the position LeanTween drives.
        animator.enabled = false;

        // A random duration between 0.3 and 1.3 seconds spreads out pickups that start together.
        LeanTween.move(gameObject, coinFlyTarget.position, Random.Range(0.3f, 1.3f)).setEase(LeanTweenType.easeInQuart).setOnComplete(DestroyGameObject);
    }

    protected override void DestroyGameObject()
    {
        playSoundCounter++;
        // The sound plays on every Nth count of playSoundCounter; with a mod of 5 it plays on the
        // 5th, 10th and so on.
        if (playSoundCounter % SeniaDefineScriptableObject.instance.spSoundCounterMod == 0)
        {
            SoundManager.instance.PlaySound(SOUNDFX_GET_SP);
        }

        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmount, sp);
        // The object is deactivated here instead of destroyed.
        gameObject.SetActive(false);
    }
}
