/*
 * Loads interval rows, each covering an inclusive range of area ids with a weight, a base count
 * and five star weights, and keeps them by id and in load order. GetRandomCount scales a row's
 * count by a random factor drawn between the two countRate bounds. GetIntervalList returns every
 * row whose range covers an area. Setup must run before either call.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class IntervalData {
	public int id; //主id
	public string name; //区域名称
	public int minAreaId; //区域ID
	public int maxAreaId; //区域ID
	public int intervalWeight; //区域权重
	public int count; //数量
	/// <summary>
	/// Index 0 holds star1, through index 4 for star5.
	/// </summary>
	public int[] star; //星级权重
}

public class IntervalTable : TableBase
{
	public Dictionary<int, IntervalData> dicTableData = new Dictionary<int, IntervalData>();
	public List<IntervalData> listTableData = new List<IntervalData>();

	public const string TABLE_NAME = "interval";

	//-----field name in csv define start
	private const string FIELD_ID = "id";
	private const string FIELD_NAME = "name";
	private const string FIELD_MIN_AREA_ID = "minAreaId";
	private const string FIELD_MAX_AREA_ID = "maxAreaId";
	private const string FIELD_INTERVAL_WEIGHT = "intervalWeight";
	private const string FIELD_COUNT = "count";
	private const string FIELD_STAR_1 = "star1";
	private const string FIELD_STAR_2 = "star2";
	private const string FIELD_STAR_3 = "star3";
	private const string FIELD_STAR_4 = "star4";
	private const string FIELD_STAR_5 = "star5";
	//-----field name in csv define end

	private float[] countRate = new float[] { 0.8f, 1.21f };

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			IntervalData data = new IntervalData();
			// Always five slots, filled from the star1..star5 columns.
			data.star = new int[5];
			data.id = int.Parse(info[FIELD_ID]);
			data.name = info[FIELD_NAME];
			data.minAreaId = int.Parse(info[FIELD_MIN_AREA_ID]);
			data.maxAreaId = int.Parse(info[FIELD_MAX_AREA_ID]);
			data.intervalWeight = int.Parse(info[FIELD_INTERVAL_WEIGHT]);
			data.count = int.Parse(info[FIELD_COUNT]);
			data.star[0] = int.Parse(info[FIELD_STAR_1]);
			data.star[1] = int.Parse(info[FIELD_STAR_2]);
			data.star[2] = int.Parse(info[FIELD_STAR_3]);
			data.star[3] = int.Parse(info[FIELD_STAR_4]);
			data.star[4] = int.Parse(info[FIELD_STAR_5]);

			dicTableData[data.id] = data;
			listTableData.Add(data);
		}
		Debug.Log("Setup: IntervalTable dicTableData.Count=" + dicTableData.Count);
	}

	public int GetRandomCount(int id)
	{
		// Float Random.Range can return either bound, and the cast truncates toward zero. Example:
		// count 10 gives 10 × 0.8..1.21 = 8.0..12.1, so a result from 8 to 12. An unknown id
		// throws KeyNotFoundException.
		return (int)(dicTableData[id].count * UnityEngine.Random.Range(countRate[0], countRate[1]));
	}

	public List<IntervalData> GetIntervalList(int areaId){
		// Both bounds are inclusive: a row with min 1 and max 10 matches areaId 1 and areaId 10.
		// Ranges may overlap, so several rows can match.
		return listTableData.FindAll(x => (x.minAreaId <=areaId) && (x.maxAreaId >= areaId));
	}
}
