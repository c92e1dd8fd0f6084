/*
 * Loads partner-collection rewards keyed by id, each with a rank, a value and a violet reward held
 * as an ObscuredInt. GetPartnerCollectData looks up one row by id without throwing.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class PartnerCollectData {
	public int id;
	public int rank;
	public int value;
	public ObscuredInt rewardViolet;
}

public class PartnerCollectTable : TableBase
{
	public Dictionary<int, PartnerCollectData> dicTableData = new Dictionary<int, PartnerCollectData>();

	public const string TABLE_NAME = "partner_collect";

	//-----field name in csv define begin
	private const string FIELD_ID = "id";
	private const string FIELD_RANK = "rank";
	private const string FIELD_VALUE = "value";
	private const string FIELD_REWARDVIOLET = "rewardViolet";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			PartnerCollectData data = new PartnerCollectData();
			data.id = int.Parse(info[FIELD_ID]);
			data.rank = int.Parse(info[FIELD_RANK]);
			data.value = int.Parse(info[FIELD_VALUE]);
			// The parsed int converts implicitly to ObscuredInt on assignment.
			data.rewardViolet = int.Parse(info[FIELD_REWARDVIOLET]);

			dicTableData[data.id] = data;
		}
		Debug.LogFormat("Setup: PartnerRankupTable dicTableData.Count={0}", dicTableData.Count); 
	}

	public PartnerCollectData GetPartnerCollectData(int id) {
		PartnerCollectData partnerCollectData = null;
		// For an unknown id, TryGetValue leaves the out value null, so the method returns null
		// instead of throwing.
		dicTableData.TryGetValue(id, out partnerCollectData);
		return partnerCollectData;
	}

}
