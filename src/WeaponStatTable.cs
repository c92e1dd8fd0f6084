using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Weapon stat rows keyed by weapon level, from 1 up to the highest maxlevel of the weapon table.
/// </summary>
public class WeaponStatTable : TableBase
{
	public Dictionary<int, WeaponStatData> dicTableData = new Dictionary<int, WeaponStatData>();

	public const string TABLE_NAME = "weapon_stat";

	//-----field name in csv define start
	private const string FIELD_LEVEL = "level";
	private const string FIELD_ATK = "atk";
	private const string FIELD_SP = "sp";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			WeaponStatData data = new WeaponStatData();
			data.level = int.Parse(info[FIELD_LEVEL]);
			data.atk = int.Parse(info[FIELD_ATK]);
			data.sp = int.Parse(info[FIELD_SP]);

			dicTableData[data.level] = data;
		}
		Debug.LogFormat("Setup: WeaponStatTable dicTableData.Count={0}", dicTableData.Count);
	}
}
