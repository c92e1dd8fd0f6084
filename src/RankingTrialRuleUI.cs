/*
 * Builds the list of trial reward tiers with one clone of the template unit for each entry in the
 * platinumTrial_reward table, in the dictionary's order. Each clone is put under unitParent and
 * filled by its own Setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class RankingTrialRuleUI : ZalvanoUIBase
{
    public RankingTrialRuleUnit unit;
    public Transform unitParent;

    public void Setup()
    {
        Timing.RunCoroutine(StartSetUI());
    }

    IEnumerator<float> StartSetUI()
    {
        Dictionary<int, PlatinumTrialRewardData> trialDictionary
            = TableManager.instance.GetLoadedTable<PlatinumTrialRewardTable>("platinumTrial_reward").dicTableData;
        foreach (KeyValuePair<int, PlatinumTrialRewardData> temp in trialDictionary)
        {
            RankingTrialRuleUnit go = Instantiate(unit);
            // A clone takes the template's active state, so each one is switched on explicitly.
            go.gameObject.SetActive(true);
            go.transform.SetParent(unitParent, false);
            go.Setup(temp.Value);
        }

        yield return Timing.WaitForOneFrame;
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        // The click sound plays before the base close logic runs.
        base.OnClickCloseBtn();
    }
}
