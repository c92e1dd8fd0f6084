/*
 * Removes its GameObject a set time after every enable: by default it only deactivates it through
 * a Timing coroutine, otherwise Unity destroys it after delayTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class AutoDestroyGameObject : MonoBehaviour
{
    public float delayTime;
    public bool onlyDisable = true;

    private int activationCount;

    private void OnEnable()
    {
        if (onlyDisable)
        {
            Timing.RunCoroutine(StartDisable());
        }
        else
        {
            Destroy(gameObject, delayTime);
        }
    }

    private IEnumerator<float> StartDisable()
    {
        // The counter ties each coroutine to one enable; if the object is re-enabled during the
        // wait, the older coroutine sees a newer count and leaves the object active.
        int activation = ++activationCount;
        yield return Timing.WaitForSeconds(delayTime);

        // Also stops if the component was destroyed during the wait.
        if (this == null || activation != activationCount)
        {
            yield break;
        }
        
        gameObject.SetActive(false);
    }
}
