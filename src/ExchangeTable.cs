/*
 * Loads exchange rows and lists them by tab. Setup parses each row into dicTableData by id and
 * listTableData in load order. Each row needs the main type/itemid/count columns, the limit, and
 * all three numbered triples, and every type cell must name an ExchangeType member.
 * GetListDataByKey is a second entry point that calls GetDataByTab with the same argument.
 */
using System;
using System.Collections.Generic;
using Senia.Define;
using UnityEngine;
using UnityEngine.Assertions;

public class ExchangeTable : TableBase
{
	#region Field
	private const string FIELD_ID = "id";
	private const string FIELD_TAB = "tab";
	private const string FIELD_TYPE = "type";
	private const string FIELD_ITEMID = "itemid";
	private const string FIELD_COUNT = "count";
	private const string FIELD_LIMIT = "limit";
	private const string FIELD_TYPE1 = "type1";
	private const string FIELD_ITEMID1 = "itemid1";
	private const string FIELD_COUNT1 = "count1";
	private const string FIELD_TYPE2 = "type2";
	private const string FIELD_ITEMID2 = "itemid2";
	private const string FIELD_COUNT2 = "count2";
	private const string FIELD_TYPE3 = "type3";
	private const string FIELD_ITEMID3 = "itemid3";
	private const string FIELD_COUNT3 = "count3";
    #endregion

    #region 상수
    public const string TABLE_NAME = "exchange";
	#endregion

	#region 프로퍼티/인스턴스 필드/인덱서
	public Dictionary<int, ExchangeData> dicTableData = new Dictionary<int, ExchangeData>();
	public List<ExchangeData> listTableData = new List<ExchangeData>();
	#endregion
	#region 메서드
	/// <summary>
	/// A repeated id replaces the dictionary entry, while the list keeps both rows.
	/// </summary>
	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
		{
			Dictionary<string, string> value = pair.Value;
			ExchangeData data = new ExchangeData();
			data.id = int.Parse(value[FIELD_ID]);
			data.tab = value[FIELD_TAB];
			data.type  = (ExchangeType)Enum.Parse(typeof(ExchangeType), value[FIELD_TYPE]);
			data.itemid = int.Parse(value[FIELD_ITEMID]);
			data.count = int.Parse(value[FIELD_COUNT]);
			data.limit = int.Parse(value[FIELD_LIMIT]);
			data.type1  = (ExchangeType)Enum.Parse(typeof(ExchangeType), value[FIELD_TYPE1]);
			data.itemid1 = int.Parse(value[FIELD_ITEMID1]);
			data.count1 = int.Parse(value[FIELD_COUNT1]);
			data.type2  = (ExchangeType)Enum.Parse(typeof(ExchangeType), value[FIELD_TYPE2]);
			data.itemid2 = int.Parse(value[FIELD_ITEMID2]);
			data.count2 = int.Parse(value[FIELD_COUNT2]);
			data.type3  = (ExchangeType)Enum.Parse(typeof(ExchangeType), value[FIELD_TYPE3]);
			data.itemid3 = int.Parse(value[FIELD_ITEMID3]);
			data.count3 = int.Parse(value[FIELD_COUNT3]);
			dicTableData[data.id] = data;
			listTableData.Add(data);
		}
		Debug.LogFormat("Setup: ExchangeTable dicTableData.Count={0}", dicTableData.Count);
	}

	/// <summary>
	/// Matches the tab with ordinary string equality, which is case-sensitive. It returns a new
	/// list in load order, empty when no row matches.
	/// </summary>
	public List<ExchangeData> GetDataByTab(string tab)
	{
		return listTableData.FindAll(delegate (ExchangeData x) {
			return x.tab == tab;
		});
	}

	/// <summary>
	/// Returns exactly what GetDataByTab returns for the same string.
	/// </summary>
	public List<ExchangeData> GetListDataByKey(string key)
	{
		return GetDataByTab(key);
	}
	#endregion
}
