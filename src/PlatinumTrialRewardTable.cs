/*
 * Loads the platinum trial reward sheet into PlatinumTrialRewardData records, each with an id,
 * display fields, a point value and three reward slots. Setup stores each record in dicTableData
 * by id and also in listTableData in load order. No lookup methods are defined here, so callers
 * read those collections directly.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Linq;
using System;

public class PlatinumTrialRewardData
{
    public int id;
    public string icon;
    public string name;
    public int point;
    public DropgroupType[] types; //아이템 타입 [0]-타입1 [1]-타입2 [2]-타입3
    public int[] itemids;         //상점 아이템 id [0]-타입1 [1]-타입2 [2]-타입3
    public int[] counts;          //상품 개수      [0]-타입1 [1]-타입2 [2]-타입3
}

public class PlatinumTrialRewardTable : TableBase
{
    const string FIELD_ID = "id";
    const string FIELD_ICON = "icon";
    const string FIELD_NAME = "name";
    const string FIELD_POINT = "point";
    const string FIELD_TYPE_1 = "type1";
    const string FIELD_ID_1 = "itemId1";
    const string FIELD_COUNT_1 = "count1";

    const string FIELD_TYPE_2 = "type2";
    const string FIELD_ID_2 = "itemId2";
    const string FIELD_COUNT_2 = "count2";

    const string FIELD_TYPE_3 = "type3";
    const string FIELD_ID_3 = "itemId3";
    const string FIELD_COUNT_3 = "count3";

    public const string TABLE_NAME = "platinumTrial_reward";

    public Dictionary<int, PlatinumTrialRewardData> dicTableData = new Dictionary<int, PlatinumTrialRewardData>();
    public List<PlatinumTrialRewardData> listTableData = new List<PlatinumTrialRewardData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (KeyValuePair<string, Dictionary<string, string>> m in dicTableObj)
        {
            Dictionary<string, string> valueDicData = m.Value;
            var one = new PlatinumTrialRewardData();

            // The three arrays are parallel: slot i pairs types[i], itemids[i] and counts[i], so
            // type2, itemId2 and count2 all land at index 1.
            one.types = new DropgroupType[3];
            one.itemids = new int[3];
            one.counts = new int[3];

            one.id = int.Parse(valueDicData[FIELD_ID]);
            one.icon = valueDicData[FIELD_ICON];
            // Unlike PartnerTable, name is stored as the raw cell, with no localization lookup.
            one.name = valueDicData[FIELD_NAME];
            one.point = int.Parse(valueDicData[FIELD_POINT]);

            // All three type, id and count columns are required; a missing column or an unknown
            // DropgroupType name throws and stops the whole load.
            one.types[0] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), valueDicData[FIELD_TYPE_1]);
            one.types[1] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), valueDicData[FIELD_TYPE_2]);
            one.types[2] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), valueDicData[FIELD_TYPE_3]);

            one.itemids[0] = int.Parse(valueDicData[FIELD_ID_1]);
            one.itemids[1] = int.Parse(valueDicData[FIELD_ID_2]);
            one.itemids[2] = int.Parse(valueDicData[FIELD_ID_3]);

            one.counts[0] = int.Parse(valueDicData[FIELD_COUNT_1]);
            one.counts[1] = int.Parse(valueDicData[FIELD_COUNT_2]);
            one.counts[2] = int.Parse(valueDicData[FIELD_COUNT_3]);

            // A duplicate id overwrites the dictionary entry, while the list keeps both rows.
            dicTableData[one.id] = one;
            listTableData.Add(one);
        }

        Debug.Log("Setup: PlatinumTrialRewardData dicTableData.Count=" + dicTableData.Count);
    }
}
