/*
 * Holds the references and state for a reward prompt: inspector-assigned texts, a reward object, a
 * connecting-UI reference, a reward flag and a reward amount. The ad-finish handler logs its
 * success flag, and StartCloseImageConnecting is a MovementEffects coroutine that waits ten
 * seconds on the Timing clock.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using JetBrains.Annotations;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class AdsUI : ZalvanoUIBase
{
    private const string SOUNDFX_BTN_SOUND_GET_SP_OK     = "lvup_general";
    
    public Text         textRewardSp;
    public Text         textYesBtn;
    public GameObject   uiRewardSp;
    public Text         textGetSp;

    private InterConectUI       interConectUI;
    /// <summary>
    /// ObscuredInt from the anti-cheat library keeps the amount encoded in memory instead of as a
    /// plain int, while still reading and writing like an int.
    /// </summary>
    private ObscuredInt         adsRewardSp;
    private bool                isGetReward;
    private CoroutineHandle     coroutineHandleCloseImageConnecting;

    private void Start()
    {
    }

    protected override void OnDestroy()
    {
        
    }

    public void OnClickYesBtn()
    {
    }

    public void OnClickNoBtn()
    {
        
    }
    
    public override void OnClickCloseBtn()
    {
        
    }

    private void OnAdsFinish(bool isSuccess)
    {
        // The success flag is written to the Unity log.
        Debug.Log("OnAdsFinish: isSuccess=" + isSuccess);
    }

    private void ShowRewardSpUI(bool isAdsSuccess)
    {
    }

    private IEnumerator<float> StartCloseImageConnecting()
    {
        yield return Timing.WaitForSeconds(10);
    }

    private void CloseInterConectUI()
    {
    }
}
