/*
 * Loads map rows into MapData, keyed by map id and also kept in load order, and filters them by
 * difficulty tab. During Setup the name is localized, the tab cell becomes a GameDifficulty, and
 * five item id columns become a fixed array. Both queries scan listTableData, so "last" means last
 * in the order Setup added rows.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;

public class MapData {
	public int mapid;
	public string name;
	public int levelMin;
	public int levelMax;
	public GameDifficulty tab;
	public int reqMapId;
	public int areaid;
	public string banner;
	public string clearChangeBg;
	/// <summary>
	/// Five ids from itemid1..itemid5, in that order.
	/// </summary>
	public int[] itemids;
}

public class MapTable : TableBase
{
	public Dictionary<int, MapData> dicTableData = new Dictionary<int, MapData>();
	public List<MapData> listTableData = new List<MapData>();

	public const string TABLE_NAME = "map";

	//-----field name in csv define begin
	private const string FIELD_MAP_ID = "mapid";
	private const string FIELD_NAME = "name";
	private const string FIELD_LEVEL_MIN = "levelMin";
	private const string FIELD_LEVEL_MAX = "levelMax";
	private const string FIELD_TAB = "tab";
	private const string FIELD_REQ_MAP_ID = "reqMapId";
	private const string FIELD_AREA_ID = "areaid";
	private const string FIELD_BANNER = "banner";
	private const string FIELD_CLEAR_CHANGE_BG = "clearChangeBg";

	private const string FIELD_ITEM_ID_1 = "itemid1";
	private const string FIELD_ITEM_ID_2 = "itemid2";
	private const string FIELD_ITEM_ID_3 = "itemid3";
	private const string FIELD_ITEM_ID_4 = "itemid4";
	private const string FIELD_ITEM_ID_5 = "itemid5";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			MapData data = new MapData();
			data.itemids = new int[5];
			data.mapid = int.Parse(info[FIELD_MAP_ID]);
			data.name = LocalizationManager.instance.GetString(info[FIELD_NAME]);
			data.levelMin = int.Parse(info[FIELD_LEVEL_MIN]);
			data.levelMax = int.Parse(info[FIELD_LEVEL_MAX]);
			// Enum.Parse accepts a GameDifficulty name or number; an unknown value throws.
			data.tab = (GameDifficulty)Enum.Parse(typeof(GameDifficulty), info[FIELD_TAB]);
			data.reqMapId = int.Parse(info[FIELD_REQ_MAP_ID]);
			data.areaid = int.Parse(info[FIELD_AREA_ID]);
			data.banner = info[FIELD_BANNER];
			data.clearChangeBg = info[FIELD_CLEAR_CHANGE_BG];
			data.itemids[0] = int.Parse(info[FIELD_ITEM_ID_1]);
			data.itemids[1] = int.Parse(info[FIELD_ITEM_ID_2]);
			data.itemids[2] = int.Parse(info[FIELD_ITEM_ID_3]);
			data.itemids[3] = int.Parse(info[FIELD_ITEM_ID_4]);
			data.itemids[4] = int.Parse(info[FIELD_ITEM_ID_5]);

			dicTableData[data.mapid] = data;
			listTableData.Add(data);
		}
		Debug.Log("Setup: MapTable dicTableData.Count=" + dicTableData.Count);
	}

	public List<MapData> GetMapDataList(GameDifficulty gameDifficulty){
		// Keeps list order, and is empty when no map has this tab.
		return listTableData.FindAll(x=>x.tab == gameDifficulty);
	}

	public MapData GetLastMapDataByDifficulty(GameDifficulty gameDifficulty) {
		List<MapData> mapList = listTableData.FindAll(x=>x.tab == gameDifficulty);
		// Needs at least one map with this difficulty; with none, index -1 throws
		// ArgumentOutOfRangeException.
		return mapList[mapList.Count-1];
	}

}
