/*
 * Holds weighted mob entries grouped by mobgroup and picks one of them at random by weight.
 * GetRandomMobGroupData collects the group's rows in list order and sums their weights. It then
 * rolls a number in 1..sum and walks the rows, adding weights until the running total reaches the
 * roll.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MobGroupData {
	public int id;
	public int mobgroup;
	public int mobid;
	public int weight;
}

public class MobGroupTable : TableBase
{
	public Dictionary<int, MobGroupData> dicTableData = new Dictionary<int, MobGroupData>();
	public List<MobGroupData> listTableData = new List<MobGroupData>();

	public const string TABLE_NAME = "mob_group";

	//-----field name in csv define start
	private const string FIELD_ID = "id";
	private const string FIELD_MOBGROUP = "mobgroup";
	private const string FIELD_MOBID = "mobid";
	private const string FIELD_WEIGHT = "weight";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			MobGroupData data = new MobGroupData();
			data.id = int.Parse(info[FIELD_ID]);
			data.mobgroup = int.Parse(info[FIELD_MOBGROUP]);
			data.mobid = int.Parse(info[FIELD_MOBID]);
			data.weight = int.Parse(info[FIELD_WEIGHT]);

			dicTableData[data.id] = data;
			listTableData.Add(data);
		}
		Debug.Log("Setup: MobGroupTable dicTableData.Count=" + dicTableData.Count);
	}

	public List<MobGroupData> GetAllMobGroupData(int mobgroup){
		return listTableData.FindAll(x=>x.mobgroup == mobgroup);
	}

	public MobGroupData GetRandomMobGroupData(int mobgroup){
		List<MobGroupData> mobGroup = listTableData.FindAll(x=>x.mobgroup == mobgroup);
		// Logs and returns null for an unknown group, so callers must handle null.
		if (mobGroup.Count == 0) {
			Debug.LogError("GetRandomMobGroupData: mob_group table can't find data, mobgroup=" + mobgroup);
			return null;
		}

		//---calculate sum weight of mobgroup
		int sumWeight = 0;
		foreach (MobGroupData mobData in mobGroup) {
			sumWeight += mobData.weight;
		}

		//--get random mobdata rule:1%~100% rate get fall weight percent and add to probability
		int probability = 0;
		// Integer Random.Range excludes its upper bound, so this rolls 1..sumWeight.
		int randomPercent = UnityEngine.Random.Range(1, sumWeight+1);
		// Example: weights 3 and 1 give a sum of 4; rolls 1–3 pick the first row and roll 4 picks
		// the second. A row with weight 0 adds nothing and is passed over.
		foreach (MobGroupData mobData in mobGroup) {
			probability += mobData.weight;
			if(probability >= randomPercent){
				return mobData;
			}
		}
		Debug.LogError("GetRandomMobGroupData: can't get random MobGroupData by weight, randomPercent=" + randomPercent + ", probability=" + probability);
		return null;
	}
}
