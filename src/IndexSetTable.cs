/*
 * Loads index-set rows from a parsed table into an id-keyed dictionary and an ordered list, then
 * answers queries over that list. Setup must run first. Every query filters listTableData, so list
 * order decides ties and which match Find returns; that order is the order in which Setup added
 * rows. Names are localized at load time through LocalizationManager.instance. Each row reads
 * either the image offset or the background music, depending on its type.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class IndexSetTable : TableBase
{
	/// <summary>
	/// Keyed by id; a repeated id keeps only the last row here, while listTableData keeps both.
	/// </summary>
	public Dictionary<int, IndexSetData> dicTableData = new Dictionary<int, IndexSetData>();

	public List<IndexSetData> listTableData = new List<IndexSetData>();

	public const string TABLE_NAME = "indexSet";

	//-----field name in csv define start
	private const string FIELD_ID = "id";
	private const string FIELD_NAME = "name";
	private const string FIELD_ORDER = "order";
	private const string FIELD_VISIBLE = "visible";
	private const string FIELD_TYPE = "type";
	private const string FIELD_REQ_TYPE = "reqType";
	private const string FIELD_REQ_ID = "reqId";
	private const string FIELD_AUTO_SWITCH_BY_AREA_ID = "autoSwitchByAreaId";
	private const string FIELD_ICON = "icon";
	private const string FIELD_IMAGE = "image";
	private const string FIELD_IMAGE_OFFSET = "imageOffset";
	private const string FIELD_BGM = "bgm";

	/// <summary>
	/// The numeric values matter: GetDataList treats type N-1 as a companion of type N.
	/// </summary>
	public enum IndexSetType{
		defaultChara = 0,
		chara = 1,
		defaultBg = 2,
		background = 3
	}

	public enum ReqType{
		partnerId = 0,
		mapId = 1,
	}
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			IndexSetData data = new IndexSetData();
			data.id = int.Parse(info[FIELD_ID]);
			data.name = LocalizationManager.instance.GetString(info[FIELD_NAME]);
			data.order = int.Parse(info[FIELD_ORDER]);
			data.visible = int.Parse(info[FIELD_VISIBLE]);
			// Enum.Parse accepts either the member name or its number, e.g. "background" or "3";
			// any other value throws.
			data.type = (IndexSetType)Enum.Parse(typeof(IndexSetType), info[FIELD_TYPE]);
			data.reqType = (ReqType)Enum.Parse(typeof(ReqType), info[FIELD_REQ_TYPE]);
			data.reqId = int.Parse(info[FIELD_REQ_ID]);
			data.autoSwitchByAreaId = int.Parse(info[FIELD_AUTO_SWITCH_BY_AREA_ID]);
			data.icon = info[FIELD_ICON];
			data.image = info[FIELD_IMAGE];
			// Background rows get a zero offset and read the bgm column; other rows never read bgm
			// and store an empty string.
			if(data.type == IndexSetType.background || data.type == IndexSetType.defaultBg){
				data.imageOffset = Vector2.zero;
				data.bgm = info[FIELD_BGM];
			}else{
				// The offset cell is "x;y" with integers, e.g. "10;-20" gives Vector2(10, -20); a
				// missing second part throws.
				string[] offsetArr = info[FIELD_IMAGE_OFFSET].Split(';');
				data.imageOffset = new Vector2(int.Parse(offsetArr[0]), int.Parse(offsetArr[1]));
				data.bgm = string.Empty;
			}

			dicTableData[data.id] = data;
			listTableData.Add(data);
		}
		Debug.Log("Setup: IndexSetTable dicTableData.Count=" + dicTableData.Count);
	}

	public List<IndexSetData> GetDataList(IndexSetType p_type)
	{
		// Also keeps rows whose type value is one below p_type, so asking for chara (1) returns
		// defaultChara (0) rows too, and background (3) includes defaultBg (2).
		List<IndexSetData> returnList = listTableData.FindAll(x => x.type == p_type ||  (int)x.type == ((int)p_type - 1));
		// OrderBy is stable, so rows with equal order keep their list order.
		List<IndexSetData> orderList = returnList.OrderBy(x => x.order).ToList();
		return orderList.ToList();
	}

	public List<IndexSetData> GetAutoSwitchDataList(int nowAreaId)
	{
		// Returns an empty list when no row names this area.
		return listTableData.FindAll(x => x.autoSwitchByAreaId == nowAreaId);
	}

	public IndexSetData GetDefaultChara(){
		// Returns the first matching row in list order, or null when none exists.
		return listTableData.Find(x=>x.type == IndexSetType.defaultChara);
	}

	public IndexSetData GetDefaultBg(){
		return listTableData.Find(x=>x.type == IndexSetType.defaultBg);
	}
}
