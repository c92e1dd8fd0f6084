/*
 * Holds offline reward tiers, keyed by offlineSpLv and also kept in load order; each tier has an
 * attack threshold, an sp minimum and an sp cap. GetOfflineRewardDataByPartnerTotalAtk scans the
 * list for the last tier whose threshold the given attack meets.
 */
using System.Collections.Generic;
using UnityEngine;

public class OfflineRewardData {
	public int offlineSpLv;
	public int partnerTotalAtk;
	public int getSpMin;
	public int getSpCap;
}

public class OfflineRewardTable : TableBase
{
	public Dictionary<int, OfflineRewardData> dicTableData = new Dictionary<int, OfflineRewardData>();
	public List<OfflineRewardData> listTableData = new List<OfflineRewardData>();

	public const string TABLE_NAME = "offline_reward";

	//-----field name in csv define begin
	private const string FIELD_OFFLINESPLV = "offlineSpLv";
	private const string FIELD_PARTNERTOTALATK = "partnerTotalAtk";
	private const string FIELD_GETSPMIN = "getSpMin";
	private const string FIELD_GETSPCAP = "getSpCap";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			OfflineRewardData data = new OfflineRewardData();
			data.offlineSpLv = int.Parse(info[FIELD_OFFLINESPLV]);
			data.partnerTotalAtk = int.Parse(info[FIELD_PARTNERTOTALATK]);
			data.getSpMin = int.Parse(info[FIELD_GETSPMIN]);
			data.getSpCap = int.Parse(info[FIELD_GETSPCAP]);

			// A repeated level replaces the dictionary entry, but both rows stay in the list that
			// the lookup scans.
			dicTableData[data.offlineSpLv] = data;
			listTableData.Add(data);
		}
		Debug.LogFormat("Setup: OfflineRewardTable dicTableData.Count={0}", dicTableData.Count);
	}

	public OfflineRewardData GetOfflineRewardDataByPartnerTotalAtk(int partnerTotalAtk){
		// Returns the last row in list order whose threshold is <= the value; when thresholds rise
		// in load order, that is the highest tier reached. Example: thresholds 0, 100 and 500 with
		// attack 250 give the 100 row. Returns null when the value is below every threshold.
		return listTableData.FindLast(x=>partnerTotalAtk >= x.partnerTotalAtk);
	}

}
