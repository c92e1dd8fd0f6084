/*
 * Fades the camera blur in or out when a BattleCameraBlur event carries a bool. Each fade changes
 * blurSize by twice the frame time per frame, so a full fade in to 0.9 takes about 0.45 seconds.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraBlurEventReceiver : MonoBehaviour
{
    public BlurOptimized blurOptimized;

    private int blurVersion;

    private void Start()
    {
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleCameraBlur, OnBattleCameraBlur);
    }

    private void OnDisable()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleCameraBlur, OnBattleCameraBlur);
    }

    private void OnBattleCameraBlur(params object[] args)
    {
        var isEnable = (bool)args[0];
        // Each event starts its own coroutine; a newer coroutine makes any older one stop changing
        // blurSize.
        Timing.RunCoroutine(StartBlurEffect(isEnable));
    }
    
    IEnumerator<float> StartBlurEffect(bool enable)
    {
        // Each run takes a new number from the shared counter and compares it after every frame.
        int version = ++blurVersion;
        if (enable)
        {
            blurOptimized.enabled = enable;
            blurOptimized.blurSize = 0;
            while (blurOptimized.blurSize < 0.9f)
            {
                blurOptimized.blurSize += Time.deltaTime * 2;
                yield return Timing.WaitForOneFrame;
                if (version != blurVersion) yield break;
            }
            blurOptimized.blurSize = 0.9f;
        }
        else
        {
            while (blurOptimized.blurSize > 0)
            {
                blurOptimized.blurSize -= Time.deltaTime * 2;
                yield return Timing.WaitForOneFrame;
                if (version != blurVersion) yield break;
            }
            blurOptimized.blurSize = 0;
            // The blur component is turned off only after the size reaches zero, so the fade-out
            // stays visible.
            blurOptimized.enabled = enable;
        }
    }
}
