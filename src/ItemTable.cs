/*
 * Parses item rows into ItemData keyed by id, localizing the name and description as they are
 * read. Only the dictionary is kept, and it is exposed both directly and through GetDicData. Setup
 * calls LocalizationManager.instance, so that instance must exist first.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ItemData {
	public int id;
	public string name;
	public int star;
	public ItemCategory category;
	public string icon;
	public int value;
	public string des;

	/// <summary>
	/// Item categories by value, matching ItemCategory; screens compare categories with these.
	/// </summary>
	public enum Category {
		material = (int)ItemCategory.material,
		/// <summary>
		/// Takes the value right after material.
		/// </summary>
		OzarQuest,
	}
}

public class ItemTable : TableBase
{
	public Dictionary<int, ItemData> dicTableData = new Dictionary<int, ItemData>();

	public const string TABLE_NAME = "item";

	//-----field name in csv define start
	private const string FIELD_ID = "id";
	private const string FIELD_NAME = "name";
	private const string FIELD_STAR = "star";
	private const string FIELD_CATEGORY = "category";
	private const string FIELD_ICON = "icon";
	private const string FIELD_VALUE = "value";
	private const string FIELD_DES = "des";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			ItemData data = new ItemData();
			data.id = int.Parse(info[FIELD_ID]);
			data.name = LocalizationManager.instance.GetString(info[FIELD_NAME]);
			data.star = int.Parse(info[FIELD_STAR]);
			// The category cell may be an ItemCategory name or number; unknown values throw.
			data.category = (ItemCategory)Enum.Parse(typeof(ItemCategory), info[FIELD_CATEGORY]);
			data.icon = info[FIELD_ICON];
			data.value = int.Parse(info[FIELD_VALUE]);
			data.des = LocalizationManager.instance.GetString(info[FIELD_DES]);

			// A repeated id overwrites the earlier row.
			dicTableData[data.id] = data;
		}
		Debug.LogFormat("Setup: ItemTable dicTableData.Count={0}", dicTableData.Count);
	}

	public Dictionary<int, ItemData> GetDicData()
	{
		// Returns the live dictionary, so a caller's changes affect this table.
		return dicTableData;
	}
}
