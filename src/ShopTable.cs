/*
 * Loads shop rows into ShopData, keyed by the string product id, then sorts the list by order once
 * all rows are in. GetAllShopData returns a copy of the whole sorted list, and
 * GetAllVisableShopData returns a new list of only the rows whose visable flag is true. Both keep
 * the sorted order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Shop offers keyed by product id. The list is sorted by order, which is the order of the shop
/// item slots.
/// </summary>
public class ShopTable : TableBase
{
	#region Field
	private const string FIELD_ID = "id";
	private const string FIELD_ORDER = "order";
	private const string FIELD_VISABLE = "visable";
	private const string FIELD_BANNER = "banner";
	private const string FIELD_PRODUCT_TYPE = "productType";
	private const string FIELD_SP = "sp";
	private const string FIELD_VIOLET = "violet";
	private const string FIELD_ITEM_0 = "item_0";
	private const string FIELD_PARTNER_0 = "partner_0";
	private const string FIELD_WEAPON_0 = "weapon_0";
	#endregion

	public const string TABLE_NAME = "shop";

	public Dictionary<string, ShopData> dicTableData = new Dictionary<string, ShopData>();
	public List<ShopData> listTableData = new List<ShopData>();

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
		{
			Dictionary<string, string> value = pair.Value;
			ShopData data = new ShopData();
			data.id = value[FIELD_ID];
			data.order = int.Parse(value[FIELD_ORDER]);
			// Convert.ToBoolean accepts only "true" or "false", in any letter case and ignoring
			// surrounding spaces; "1" or "yes" throws FormatException.
			data.visable = Convert.ToBoolean(value[FIELD_VISABLE]);
			data.banner = value[FIELD_BANNER];
			// The text must be a Unity IAP ProductType name, such as Consumable, matched
			// case-sensitively.
			data.productType = (ProductType)Enum.Parse(typeof(ProductType), value[FIELD_PRODUCT_TYPE]);
			data.sp = int.Parse(value[FIELD_SP]);
			data.violet = int.Parse(value[FIELD_VIOLET]);
			data.item_0 = value[FIELD_ITEM_0];
			data.partner_0 = value[FIELD_PARTNER_0];
			data.weapon_0 = value[FIELD_WEAPON_0];
			dicTableData[data.id] = data;
			listTableData.Add(data);
		}
		// Sorting runs once after all rows are added. List.Sort is not stable, so two rows with
		// the same order may come out either way round.
		listTableData.Sort((x, y) => x.order.CompareTo(y.order));
		Debug.LogFormat("Setup: ShopTable dicTableData.Count={0}", dicTableData.Count);
	}

	public List<ShopData> GetAllShopData()
	{
		// Only the list is copied; callers may reorder or trim it without touching the table, but
		// the ShopData objects are shared.
		return new List<ShopData>(listTableData);
	}

	public List<ShopData> GetAllVisableShopData()
	{
		// FindAll returns a new list, empty when no row is visible.
		return listTableData.FindAll(x => x.visable);
	}
}
