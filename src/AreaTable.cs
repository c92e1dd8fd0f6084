using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// One row of the area table. Text fields hold strings already localized at load time, so they
/// follow the language active when the table was set up.
/// </summary>
public class AreaData {
	public int areaid;
	public int mapid;
	public string mapname;
	public string areaname;
	public AreaCategory category;
	public int minLv;
	public int maxLv;
	public int wave;
	public int mobgroup;
	public string dialog_category_before;
	public string dialog_category_after;
	public string background;
	public string bgmName;
    public int currentWaveCount;
}

public class AreaTable : TableBase {
	private const string FIELD_AREAID = "areaid";
	private const string FIELD_MAPID = "mapid";
	private const string FIELD_MAPNAME = "mapname";
	private const string FIELD_AREANAME = "areaname";
	private const string FIELD_CATEGORY = "category";
	private const string FIELD_MINLV = "minLv";
	private const string FIELD_MAXLV = "maxLv";
	private const string FIELD_WAVE = "wave";
	private const string FIELD_MOBGROUP = "mobgroup";
	private const string FIELD_DIALOG_BEFORE = "dialog_category_before";
	private const string FIELD_DIALOG_AFTER = "dialog_category_after";
	private const string FIELD_BACKGROUND = "background";
	private const string FIELD_BGMNAME = "bgmName";

	public const string TABLE_NAME = "area";
	public Dictionary<int, AreaData> dicTableData = new Dictionary<int, AreaData>();
	public List<AreaData> listTableData = new List<AreaData>();

	/// <summary>
	/// Rows are indexed by areaid in the dictionary and kept in input order in the list. A repeated
	/// areaid overwrites the dictionary entry but adds a second list entry.
	/// </summary>
	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj) {
		foreach (var csvData in dicTableObj) {
			Dictionary<string, string> obj = csvData.Value;
			AreaData data = new AreaData();
			data.areaid = int.Parse(obj[FIELD_AREAID]);
			data.mapid = int.Parse(obj[FIELD_MAPID]);
			// The map name is localized before the area name because it is the format argument for
			// most area names.
			data.mapname = LocalizationManager.instance.GetString(obj[FIELD_MAPNAME]);
			data.category = (AreaCategory)Enum.Parse(typeof(AreaCategory), obj[FIELD_CATEGORY]);
			// These categories use the localized area name as is. All others treat it as a format
			// string with {0} replaced by the map name.
			if (data.category == AreaCategory.realm_changearea
				|| data.category == AreaCategory.boss_towertop
				|| data.category == AreaCategory.boss_bgm
				|| data.category == AreaCategory.debug
				) {
				data.areaname = LocalizationManager.instance.GetString(obj[FIELD_AREANAME]);
			}
			else {
				data.areaname = string.Format(LocalizationManager.instance.GetString(obj[FIELD_AREANAME]), data.mapname);
			}
			data.minLv = int.Parse(obj[FIELD_MINLV]);
			data.maxLv = int.Parse(obj[FIELD_MAXLV]);
			data.wave = int.Parse(obj[FIELD_WAVE]);
			data.mobgroup = int.Parse(obj[FIELD_MOBGROUP]);
			data.dialog_category_before = obj[FIELD_DIALOG_BEFORE];
			data.dialog_category_after = obj[FIELD_DIALOG_AFTER];
			data.background = obj[FIELD_BACKGROUND];
			data.bgmName = obj[FIELD_BGMNAME];
			dicTableData[data.areaid] = data;
			listTableData.Add(data);
		}
		Debug.LogFormat("Setup: AreaTable dicTableData.Count={0}", dicTableData.Count);
	}

	public List<AreaData> GetAreaList(int mapid) {
		return listTableData.FindAll(x => x.mapid == mapid);
	}

	/// <summary>
	/// Area 1 always counts as first. Otherwise an area is first only if both it and areaid - 1
	/// exist and sit on different maps. A missing previous id gives false. This assumes areas of
	/// one map have consecutive ids.
	/// </summary>
	public bool IsFirstAreaInMap(int areaid) {
		//首個區域
		if (areaid == 1) {
			return true;
		}

		AreaData areaData = null;
		dicTableData.TryGetValue(areaid, out areaData);
		AreaData lastAreaData = null;
		dicTableData.TryGetValue(areaid - 1, out lastAreaData);

		//區域1 != 區域2
		if (areaData != null && lastAreaData != null && areaData.mapid != lastAreaData.mapid) {
			return true;
		}

		return false;
	}

	public int GetAreaGroupNum(int mapid) {
		//取得相同地圖的區域列表
		var listData = listTableData.FindAll(x => x.mapid == mapid);
		return listData.Count;
	}

    /// <summary>
    /// 取得第一組地圖區域的AreaID
    /// </summary>
    /// <returns></returns>
    public int GetFirstAreaGroupAreaID(int mapid)
    {
        // The first match is taken in table row order, not the lowest areaid.
        var listData = listTableData.FindAll(x => x.mapid == mapid);
		if(listData.Count > 0 && listData[0] != null)
        	return listData[0].areaid;
		Debug.LogError("GetFirstAreaGroupAreaID: can't find mapid=" + mapid);
		// Returns 0 when no area uses this mapid.
		return 0;
    }
}
