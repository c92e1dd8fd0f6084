/*
 * Builds RankRewardData from the rank reward rows. Each row gives an id, an icon, a rank range
 * from rankMin to rankMax, and three reward slots, each made of a drop type, an item id and a
 * count. Setup stores each row in the dictionary by id and appends it to the list. A missing
 * column, a non-numeric cell or an unknown type name throws and ends the load.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Daily rank rewards keyed by id. Ids 1 to 4 are shown as single places and id 0 as the
/// "10 ~ 50" band; the list keeps file order for the rank range search.
/// </summary>
public class RankRewardTable : TableBase
{
    const string FIELD_ID = "id";
    const string FIELD_ICON = "icon";
    const string FIELD_RANK_MIN = "rankMin";
    const string FIELD_RANK_MAX = "rankMax";
    const string FIELD_TYPE_1 = "type1";
    const string FIELD_ID_1 = "itemId1";
    const string FIELD_COUNT_1 = "count1";

    const string FIELD_TYPE_2 = "type2";
    const string FIELD_ID_2 = "itemId2";
    const string FIELD_COUNT_2 = "count2";

    const string FIELD_TYPE_3 = "type3";
    const string FIELD_ID_3 = "itemId3";
    const string FIELD_COUNT_3 = "count3";

    public const string TABLE_NAME = "rankReward";

    public Dictionary<int, RankRewardData> dicTableData = new Dictionary<int, RankRewardData>();
    public List<RankRewardData> listTableData = new List<RankRewardData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (KeyValuePair<string, Dictionary<string, string>> m in dicTableObj)
        {
            Dictionary<string, string> valueDicData = m.Value;
            var one = new RankRewardData();

            // The three arrays run in parallel by slot. Slot 0 reads type1, itemId1 and count1,
            // slot 1 reads the columns ending in 2, and slot 2 reads those ending in 3.
            one.types = new DropgroupType[3];
            one.itemids = new int[3];
            one.counts = new int[3];

            one.id = int.Parse(valueDicData[FIELD_ID]);
            one.icon = valueDicData[FIELD_ICON];
            one.rankMin = int.Parse(valueDicData[FIELD_RANK_MIN]);
            one.rankMax = int.Parse(valueDicData[FIELD_RANK_MAX]);

            // Each cell must be a DropgroupType name, matched case-sensitively, or Enum.Parse
            // throws.
            one.types[0] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), valueDicData[FIELD_TYPE_1]);
            one.types[1] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), valueDicData[FIELD_TYPE_2]);
            one.types[2] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), valueDicData[FIELD_TYPE_3]);

            // The item columns are named itemId1 to itemId3, not id1 to id3 as in the realm table.
            one.itemids[0] = int.Parse(valueDicData[FIELD_ID_1]);
            one.itemids[1] = int.Parse(valueDicData[FIELD_ID_2]);
            one.itemids[2] = int.Parse(valueDicData[FIELD_ID_3]);

            one.counts[0] = int.Parse(valueDicData[FIELD_COUNT_1]);
            one.counts[1] = int.Parse(valueDicData[FIELD_COUNT_2]);
            one.counts[2] = int.Parse(valueDicData[FIELD_COUNT_3]);

            // A duplicate id replaces the earlier row in the dictionary, while the list keeps
            // both.
            dicTableData[one.id] = one;
            listTableData.Add(one);
        }

        Debug.LogFormat("Setup: RankRewardTable dicTableData.Count={0}", dicTableData.Count);
    }
}
