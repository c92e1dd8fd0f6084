/*
 * Loads realm rows into RealmData and answers two lookups. GetRealmDataList returns the realms of
 * one star, and IsRealmArea tells whether an area is used by any realm. Setup fills the dictionary
 * by id and the list in enumeration order. Both queries scan the list, so they see every row,
 * including any row whose duplicate id the dictionary kept only once.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Secret realms keyed by id, with a list used for star and area queries.
/// </summary>
public class RealmTable : TableBase
{
	public Dictionary<int, RealmData> dicTableData = new Dictionary<int, RealmData>();
	public List<RealmData> listTableData = new List<RealmData>();

	public const string TABLE_NAME = "realm";

	//-----field name in csv define start
	private const string FIELD_ID = "id";
	private const string FIELD_REALM_NAME = "realmName";
	private const string FIELD_STAR = "star";
	private const string FIELD_STAR_WEIGHT = "starWeight";
	private const string FIELD_TIME = "time";
	private const string FIELD_AREA_ID = "areaId";
	private const string FIELD_BOSS_NAME = "bossName";
	private const string FIELD_BOSS_PREFAB = "bossPrefab";
	private const string FIELD_SP = "sp";
	private const string FIELD_TYPE_1 = "type1";
	private const string FIELD_ID_1 = "id1";
	private const string FIELD_TYPE_2 = "type2";
	private const string FIELD_ID_2 = "id2";
	private const string FIELD_TYPE_3 = "type3";
	private const string FIELD_ID_3 = "id3";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			RealmData data = new RealmData();
			// Slot i of types and ids comes from the columns typeN and idN, where N is i plus one.
			data.types = new DropgroupType[3];
			data.ids = new int[3];
			data.id = int.Parse(info[FIELD_ID]);
			// The realm name and the boss name are stored already localised. bossPrefab stays raw
			// because it names an asset.
			data.realmName = LocalizationManager.instance.GetString(info[FIELD_REALM_NAME]);
			data.star = int.Parse(info[FIELD_STAR]);
			data.starWeight = int.Parse(info[FIELD_STAR_WEIGHT]);
			// The invariant culture makes a decimal point read the same on every device, so "1.5"
			// is one and a half even where the locale uses a comma.
			data.time = double.Parse(info[FIELD_TIME], System.Globalization.CultureInfo.InvariantCulture);
			data.areaId = int.Parse(info[FIELD_AREA_ID]);
			data.bossName = LocalizationManager.instance.GetString(info[FIELD_BOSS_NAME]);
			data.bossPrefab = info[FIELD_BOSS_PREFAB];
			data.sp = int.Parse(info[FIELD_SP]);
			data.types[0] = (DropgroupType)Enum.Parse(typeof(DropgroupType), info[FIELD_TYPE_1]);
			data.types[1] = (DropgroupType)Enum.Parse(typeof(DropgroupType), info[FIELD_TYPE_2]);
			data.types[2] = (DropgroupType)Enum.Parse(typeof(DropgroupType), info[FIELD_TYPE_3]);
			data.ids[0] = int.Parse(info[FIELD_ID_1]);
			data.ids[1] = int.Parse(info[FIELD_ID_2]);
			data.ids[2] = int.Parse(info[FIELD_ID_3]);

			dicTableData[data.id] = data;
			listTableData.Add(data);
		}
		Debug.LogFormat("Setup: RealmTable dicTableData.Count={0}", dicTableData.Count);
	}

	/// <summary>
	/// Returns a new list, in list order, of every realm whose star equals starId. A star with no
	/// realms gives an empty list, not null.
	/// </summary>
	public List<RealmData> GetRealmDataList(int starId)
	{
		return listTableData.FindAll(x => x.star == starId);
	}

	/// <summary>
	/// True when at least one realm row uses areaId. Each call scans the whole list.
	/// </summary>
	public bool IsRealmArea(int areaId)
	{
		return listTableData.Exists(x => x.areaId == areaId);
	}
}
