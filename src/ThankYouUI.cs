/*
 * Grants the one-time first purchase reward when the screen starts: the IsFirstPurchase flag is
 * set, partner 502 is unlocked, player data is saved and the partner skill buff is refreshed. A
 * later visit only logs an error.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ThankYouUI : ZalvanoUIBase
{

    // Use this for initialization
    void Start ()
    {
        if (!SeniaPlayerData.instance.IsFirstPurchase)
        {
            SeniaPlayerData.instance.IsFirstPurchase = true;
            SeniaPlayerData.instance.UnlockPartner(502);
            SeniaPlayerData.SaveToPlayerPrefs();
            EventManager.instance.SendEvent(EventManager.EventID.UpdatePartnerSkillBuff);

        }
        else
        {
			Debug.LogError("已經領過首次購買獎勵");
        }

    }
}
