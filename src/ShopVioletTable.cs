/*
 * Builds violet pack records from parsed table rows. Each row's cells become one ShopVioletData,
 * with the name and description looked up through LocalizationManager, and the record is stored by
 * its id cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Violet packs keyed by store product id.
/// </summary>
public class ShopVioletTable : TableBase
{
	#region Field
	private const string FIELD_ID = "id";
	private const string FIELD_NAME = "name";
	private const string FIELD_DESCRIPTION = "description";
	private const string FIELD_VIOLET = "violet";
	private const string FIELD_TAG = "tag";
	private const string FIELD_SKIP_ADS = "skipAds";
	#endregion

	public const string TABLE_NAME = "shop_violet";

	public Dictionary<string, ShopVioletData> dicTableData = new Dictionary<string, ShopVioletData>();

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
		{
			Dictionary<string, string> value = pair.Value;
			ShopVioletData data = new ShopVioletData();
			data.id = value[FIELD_ID];
			data.name = LocalizationManager.instance.GetString(value[FIELD_NAME]);
			data.description = LocalizationManager.instance.GetString(value[FIELD_DESCRIPTION]);
			// int.Parse, Enum.Parse and Convert.ToBoolean throw on a malformed cell. For example,
			// "true" or "False" parse, but "1" throws. One bad row stops Setup, and the rows
			// before it stay stored.
			data.violet = int.Parse(value[FIELD_VIOLET]);
			data.tag = (ShopVioletDataTag)Enum.Parse(typeof(ShopVioletDataTag), value[FIELD_TAG]);
			data.skipAds = Convert.ToBoolean(value[FIELD_SKIP_ADS]);
			// A later row with the same id replaces the earlier one, so the logged count is the
			// number of distinct ids.
			dicTableData[data.id] = data;
		}
		Debug.LogFormat("Setup: ShopVioletTable dicTableData.Count={0}", dicTableData.Count);
	}
}
