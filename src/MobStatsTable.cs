/*
 * Stores per-level mob stats (hp, exp, sp, sp count, attack) keyed by level number, so a lookup is
 * dicTableData[level]. There are no helper queries, and Setup must run before any read.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class MobStatsData {
	public int level;
	public int hp;
	public int exp;
	public int sp;
	public int sp_num;
	public int atk;
}

public class MobStatsTable : TableBase
{
	public Dictionary<int, MobStatsData> dicTableData = new Dictionary<int, MobStatsData>();

	public const string TABLE_NAME = "mob_stats";

	//-----field name in csv define start
	private const string FIELD_LEVEL = "level";
	private const string FIELD_HP = "hp";
	private const string FIELD_EXP = "exp";
	private const string FIELD_SP = "sp";
	private const string FIELD_SP_NUM = "sp_num";
	private const string FIELD_ATK = "atk";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			MobStatsData data = new MobStatsData();
			data.level = int.Parse(info[FIELD_LEVEL]);
			data.hp = int.Parse(info[FIELD_HP]);
			data.exp = int.Parse(info[FIELD_EXP]);
			data.sp = int.Parse(info[FIELD_SP]);
			data.sp_num = int.Parse(info[FIELD_SP_NUM]);
			data.atk = int.Parse(info[FIELD_ATK]);

			// Level is the key: two rows with the same level keep only the later one, and looking
			// up an absent level with the indexer throws.
			dicTableData[data.level] = data;
		}
		Debug.Log("Setup: MobStatsTable dicTableData.Count=" + dicTableData.Count);
	}
}
