/*
 * Loads chest rows from raw string tables and filters them by group. Setup parses each row, stores
 * it by id and in list order, and logs every row through GGManager. Every query runs FindAll over
 * listTableData, so it returns a new list in load order, empty when nothing matches. The rank,
 * protect and showPreview filters narrow a group further.
 */
using System;
using System.Collections.Generic;
using Senia.Define;
using UnityEngine;
using UnityEngine.Assertions;

public class ChestTable : TableBase 
{
	#region Field
	private const string FIELD_ID = "id";
	private const string FIELD_GROUP_ID = "groupId";
	private const string FIELD_RANK= "rank";
	private const string FIELD_PROTECT = "protect";
	private const string FIELD_ITEM_ID = "itemId";
	private const string FIELD_PREFAB = "prefab";
	private const string FIELD_COUNT = "count";
	private const string FIELD_WEIGHT = "weight";
    private const string FIELD_SHOWPREVIEW = "showPreview";
    #endregion

    #region 상수
    public const string TABLE_NAME = "chest";
	#endregion

	#region 프로퍼티/인스턴스 필드/인덱서
	public Dictionary<int, ChestData>	dicTableData	= new Dictionary<int, ChestData>();		
	public List<ChestData>				listTableData	= new List<ChestData>();        
    #endregion
    #region 메서드
    /// <summary>
    /// Convert.ToBoolean accepts "True" or "False" in any letter case and throws FormatException on
    /// any other text, so protect and showPreview cells must hold one of those. A repeated id
    /// replaces the dictionary entry but adds a second list row.
    /// </summary>
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
		{
			Dictionary<string, string> value = pair.Value;
			ChestData data = new ChestData();
			data.id = int.Parse(value[FIELD_ID]);
			data.groupId = int.Parse(value[FIELD_GROUP_ID]);
            data.rank = int.Parse(value[FIELD_RANK]);
			data.protect = Convert.ToBoolean(value[FIELD_PROTECT]);            
			data.itemId = int.Parse(value[FIELD_ITEM_ID]);
			data.prefab = value[FIELD_PREFAB];
			data.count = int.Parse(value[FIELD_COUNT]);
			data.weight = int.Parse(value[FIELD_WEIGHT]);
            data.showPreview = Convert.ToBoolean(value[FIELD_SHOWPREVIEW]);
            dicTableData[data.id] = data;
			listTableData.Add(data);
            GGManager.Log(
            "chestData.id:" + data.id +
            "       chestData.groupId:" + data.groupId +
            "       chestData.rank:" + data.rank +
            "       chestData.protect:" + data.protect +
            "       chestData.itemId:" + data.itemId +
            "       chestData.prefab:" + data.prefab +
            "       chestData.count:" + data.count +
            "       chestData.weight:" + data.weight +
            "       chestData.showPreview:" + data.showPreview);
        }
        Debug.Log("Setup: ChestTable dicTableData.Count=" + this.dicTableData.Count);
    }

    public List<ChestData> GetChestGroupList(int p_groupId)
    {
        return listTableData.FindAll(delegate (ChestData x) {
            return x.groupId == p_groupId;
        });
    }
	/// <summary>
	/// The local value is always true, so this returns only the rows in the group with protect set.
	/// </summary>
	public List<ChestData> GetChestGroupProtectList(int p_groupId)
	{
		return listTableData.FindAll(delegate (ChestData x) {
			bool value = true;
			return x.groupId == p_groupId && x.protect== value;
		});
	}

	public List<ChestData> GetChestListByRank(int p_groupId, int p_rank)
	{
		return listTableData.FindAll(delegate (ChestData x) {
			return x.groupId == p_groupId && x.rank == p_rank;
		});
	}

	/// <summary>
	/// Keeps the rows in the group whose showPreview flag is set.
	/// </summary>
	public List<ChestData> GetChestListByShowPreview(int p_groupId)
    {
        return listTableData.FindAll(delegate (ChestData x) {
            return x.groupId == p_groupId && x.showPreview;
        });
    }

	/// <summary>
	/// Uses the same test as GetChestListByShowPreview. It is true as soon as any row in the group
	/// has showPreview set, and false when the group is absent or has no such row.
	/// </summary>
	public Boolean IsLimitChestGroup(int p_groupId)
    {
		int index = listTableData.FindIndex(delegate (ChestData x) {
			return x.groupId == p_groupId && x.showPreview;
		});

		if (-1 == index)
			return false;

		return true;
	}
	#endregion
}
