/*
 * Shows the offline reward popup. On Start it writes the stored offline SP total and builds a
 * localized line from two values: the owned partners' combined attack and the offline SP level
 * that attack earns. The attack total is summed from the partner and rank-up tables, then used to
 * pick a row of the offline reward table. The Yes button hands the reward SP to the event system
 * before closing, while the plain close button only plays a click sound and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OfflineRewardUI : ZalvanoUIBase
{
	#region sound effects
	const string SOUNDFX_BTN_SOUND_YES = "lvup_general";
	#endregion

	public Text textRewardSp;
    public Text textPartnerTotalAtk;

    // Use this for initialization
    void Start ()
	{
        Debug.Log("!! OfflineRewardUI Start =====================");

		textRewardSp.text = "X " + SeniaPlayerData.instance.TotalOfflineRewardSP;

        // partner data
        int partnerTotalAtk = GetPartnerTotalAtk();

        OfflineRewardTable offLineRewardTable = TableManager.instance.GetLoadedTable<OfflineRewardTable>("offline_reward");
        // When no row matches the attack total, the lookup returns null and the level shown stays
        // 0.
        OfflineRewardData offLineRewardSPLevel = offLineRewardTable.GetOfflineRewardDataByPartnerTotalAtk(partnerTotalAtk);
        int offLineRewardSPLevelAmount = 0;

        if (offLineRewardSPLevel != null)
        {
            offLineRewardSPLevelAmount = offLineRewardSPLevel.offlineSpLv;
        }

        string _partnerTotalAtk = LocalizationManager.instance.GetString("OFFLINEREWARDUI_PARTNER_TOTAL_ATK"); 
        // The localized format string receives the SP level as {0} and the total attack as {1}.
        textPartnerTotalAtk.text = string.Format(_partnerTotalAtk, offLineRewardSPLevelAmount, partnerTotalAtk);
	}

    /// <summary>
    /// Adds, for each owned partner, the rank-and-star attack times the partner's atkmod, then
    /// truncates to int; e.g. 100 × 1.5 plus 40 × 0.52 gives 170.8, returned as 170.
    /// </summary>
    private int GetPartnerTotalAtk()
    {
        Dictionary<int, PartnerData> dicPartnerData = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData;
        PartnerRankupTable partnerRankupTable = TableManager.instance.GetLoadedTable<PartnerRankupTable>("partner_rankup");

        float playerPartnerTotalATK = 0f;

        for (int i = 0; i < SeniaPlayerData.instance.ListPartnerData.Count; i++)
        {
            SeniaPartnerData seniaPartnerData = SeniaPlayerData.instance.ListPartnerData[i];

            // Every owned partner id must exist in the partner table, or the dictionary indexer
            // throws KeyNotFoundException.
            PartnerData partnerData = dicPartnerData[seniaPartnerData.id];
            playerPartnerTotalATK += partnerRankupTable.GetPartnerAtk(seniaPartnerData.rank, partnerData.star) * partnerData.atkmod;
        }

        return (int) playerPartnerTotalATK;
    }

    public void OnClickYesBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_YES);

        EventManager.instance.SendEvent(EventManager.EventID.BattleDropOutAdsSp, SeniaPlayerData.instance.GetOfflineRewardSp());
        // Calls the base close directly so the override's click sound does not play on top of the
        // Yes sound.
        base.OnClickCloseBtn();
    }

	public override void OnClickCloseBtn()
	{
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

		base.OnClickCloseBtn();
	}
}
