/*
 * Defines god realm stage rows and the table that loads and queries them. Setup parses every
 * column, localizes the name and title through LocalizationManager while loading, and stores each
 * row by id and in load order. The loading therefore depends on LocalizationManager.instance being
 * ready first. The queries filter by tab, fetch a row by id, or test whether an area id belongs to
 * any row.
 */
using System;
using System.Collections.Generic;
using Senia.Define;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// The types and ids arrays are parallel and always length three: types[i] and ids[i] come from the
/// columns typeN and idN, with N = i + 1.
/// </summary>
public class GodRealmData
{
    public int id;
    public string name;
    public string title;
    public GodRealmTab tab;
    public GodRealmTable.ReqType reqType;
    public int reqId;
    public int areaId;
    public GodRealmTable.Difficulty difficulty;
    public int bpCost;
    public int star;
    public string bg;
    public string chara;
    public string bossPrefab;
    public int sp;
    public DropgroupType[] types;
    public int[] ids;
}

public class GodRealmTable : TableBase
{
    /// <summary>
    /// Setup parses the difficulty column into these names, so table cells must spell a member
    /// exactly.
    /// </summary>
    public enum Difficulty
    {
        easy,
        normal,
        hard,
        nightmare,
        fairyqueen,
    }

    /// <summary>
    /// The reqType column is parsed into these names, and reqId is read alongside it.
    /// </summary>
    public enum ReqType
    {
        godRealmId,
        mapId,
    }

    private const string FIELD_ID = "id";
    private const string FIELD_NAME = "name";
    private const string FIELD_TITLE = "title";
    private const string FIELD_TAB = "tab";
    private const string FIELD_REQ_TYPE = "reqType";
    private const string FIELD_REQ_ID = "reqId";
    private const string FIELD_AREA_ID = "areaid";
    private const string FIELD_DIFFICULTY = "difficulty";
    private const string FIELD_BP_COST = "bpCost";
    private const string FIELD_STAR = "star";
    private const string FIELD_BG = "bg";
    private const string FIELD_CHARA = "chara";
    private const string FIELD_BOSS_PREFAB = "bossPrefab";
    private const string FIELD_SP = "sp";
    private const string FIELD_TYPE_1 = "type1";
    private const string FIELD_ID_1 = "id1";
    private const string FIELD_TYPE_2 = "type2";
    private const string FIELD_ID_2 = "id2";
    private const string FIELD_TYPE_3 = "type3";
    private const string FIELD_ID_3 = "id3";
    private const string L10N_UI_GOD_REALM_TITLE = "UI_GOD_REALM_TITLE";


#region 상수
public const string TABLE_NAME = "godRealm";
#endregion
	
	#region 인스턴스 필드 및 프로퍼티
	public Dictionary<int, GodRealmData>	dicTableData	= new Dictionary<int, GodRealmData>();		
	public List<GodRealmData>				listTableData	= new List<GodRealmData>();		
    #endregion
    #region 메서드
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
		{
			Dictionary<string, string> value = pair.Value;
			GodRealmData data = new GodRealmData();
            data.types = new DropgroupType[3];
            data.ids = new int[3];
			data.id = int.Parse(value[FIELD_ID]);
			data.name = LocalizationManager.instance.GetString(value[FIELD_NAME], false);
            // The title column must hold an integer. Its value fills the placeholder of the
            // localized UI_GOD_REALM_TITLE template.
            data.title = string.Format(LocalizationManager.instance.GetString(L10N_UI_GOD_REALM_TITLE, false), int.Parse(value[FIELD_TITLE]));
            data.tab = (GodRealmTab)Enum.Parse(typeof(GodRealmTab), value[FIELD_TAB]);
			data.reqType = (GodRealmTable.ReqType)Enum.Parse(typeof(GodRealmTable.ReqType), value[FIELD_REQ_TYPE]);
			data.reqId = int.Parse(value[FIELD_REQ_ID]);
			data.areaId = int.Parse(value[FIELD_AREA_ID]);
			data.difficulty = (GodRealmTable.Difficulty)Enum.Parse(typeof(GodRealmTable.Difficulty), value[FIELD_DIFFICULTY]);
			data.bpCost = int.Parse(value[FIELD_BP_COST]);
			data.star = int.Parse(value[FIELD_STAR]);
			data.bg = value[FIELD_BG];
			data.chara = value[FIELD_CHARA];
			data.bossPrefab = value[FIELD_BOSS_PREFAB];
			data.sp = int.Parse(value[FIELD_SP]);
            data.types[0] = (DropgroupType)Enum.Parse(typeof(DropgroupType), value[FIELD_TYPE_1]);
			data.types[1] = (DropgroupType)Enum.Parse(typeof(DropgroupType), value[FIELD_TYPE_2]);
			data.types[2] = (DropgroupType)Enum.Parse(typeof(DropgroupType), value[FIELD_TYPE_3]);
			data.ids[0] = int.Parse(value[FIELD_ID_1]);
            data.ids[1] = int.Parse(value[FIELD_ID_2]);
            data.ids[2] = int.Parse(value[FIELD_ID_3]);
            // A repeated id replaces the dictionary entry, while the list keeps both rows.
            dicTableData[data.id] = data;
			listTableData.Add(data);
		}
        Debug.Log("Setup: MapTable dicTableData.Count=" + this.dicTableData.Count);
    }

	public List<GodRealmData> GetGodRealmDataList(GodRealmTab tab)
	{
		return listTableData.FindAll(delegate (GodRealmData x) {
			return x.tab == tab;
		});
	}

	/// <summary>
	/// Uses the dictionary indexer, so an unknown id throws KeyNotFoundException instead of
	/// returning null.
	/// </summary>
	public GodRealmData GetRequestData(int id)
	{
		return dicTableData[id];
	}

	/// <summary>
	/// True when any row has this areaId, even if several rows share it.
	/// </summary>
	public Boolean IsGodRealmArea(int p_areaId)
    {
		GodRealmData data = listTableData.Find(delegate (GodRealmData x) {
			return x.areaId == p_areaId;
		});

		return (null == data) ? false : true;
    }
	#endregion
}
