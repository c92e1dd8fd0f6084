using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the ranking reward rules, one row per rank tier from the rankReward table.
/// </summary>
public class RankingRuleUI : ZalvanoUIBase {

    public RankingRuleUnit unit;
    public Transform unitParent;
    
    private string[] strTrophyArray = { string.Empty, "Platnum Trophy", "Golden Trophy", "Silver Trophy", "Copper Trophy", string.Empty };

    public void Setup() {
        Timing.RunCoroutine(StartSetUI());
    }

    private IEnumerator<float> StartSetUI() {
        Dictionary<int, RankRewardData> dicRankRewardData = TableManager.instance.GetLoadedTable<RankRewardTable>("rankReward").dicTableData;

        foreach (KeyValuePair<int, RankRewardData> kv in dicRankRewardData) {
            string strRank;
            // Key 0 is the "10 ~ 50" band, and keys 1 to 4 their own place; each row is named by
            // its key's trophy. The loop stops at the first key of 5 or more, so later entries in
            // enumeration order are not shown.
            if (kv.Key == 0) {
                strRank = "10 ~ 50";
            } else if (kv.Key < 5) {
                strRank = kv.Key.ToString();
            } else {
                break;
            }

            RankingRuleUnit temp = Instantiate(unit);
            temp.name = "unit" + kv.Key.ToString("00");

            temp.gameObject.SetActive(true);
            temp.transform.SetParent(unitParent, false);
            temp.Setup(strTrophyArray[kv.Key], kv.Value);

            yield return Timing.WaitForOneFrame;
        }

        yield return Timing.WaitForOneFrame;

        // The height is 235 per table entry, including entries that were not shown.
        unitParent.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, 235.0f * dicRankRewardData.Count);
    }

    public override void OnClickCloseBtn() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }
}
