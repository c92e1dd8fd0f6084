/*
 * A collected coin is set up with a point amount and a pool entry, flies to a target, then reports
 * its points and goes back to the pool. Setup must come before FlyToTarget, because
 * DestroyGameObject reads the sp and goData that Setup stores.
 */
using UnityEngine;

public class CoinDropout : MonoBehaviour
{
    /// <summary>
    /// Shared by every coin, so the pickup sound plays only on every spSoundCounterMod-th coin;
    /// with a mod of 5 it plays on the 5th, 10th and so on.
    /// </summary>
    protected static int playSoundCounter;

    public Transform coinFlyTarget;
    protected const string SOUNDFX_GET_SP = "get_sp";
    protected long sp;
    protected bool isDestroyed = false;

    GameObjectPoolData goData;

    private void OnDestroy()
    {
        isDestroyed = true;
    }

    public virtual void Setup(long getSP, GameObjectPoolData goData)
    {
        sp = getSP;
        this.goData = goData;
    }

    public virtual void FlyToTarget()
    {
        GetComponent<Animator>().enabled = false;
        // The Animator is turned off so the tween alone drives the position. The random 0.3 to 1.3
        // second duration staggers coins that are launched together.
        LeanTween.move(gameObject, coinFlyTarget.position, UnityEngine.Random.Range(0.3f, 1.3f)).setEase(LeanTweenType.easeInBack).setOnComplete(DestroyGameObject);
    }

    protected virtual void DestroyGameObject()
    {
        // OnDestroy sets this flag when the object is gone, so the update event is sent without an
        // amount and the pool is left alone.
        if(isDestroyed)
        {
            // mem was clear...
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSp);
        }
        else
        {
            playSoundCounter = playSoundCounter + 1;
            if (playSoundCounter % SeniaDefineScriptableObject.instance.spSoundCounterMod == 0)
            { 
                SoundManager.instance.PlaySound(SOUNDFX_GET_SP);
            }
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSp, sp);
            GameObjectPoolManager.instance.HideGameObject(goData);
        }
    }
}
