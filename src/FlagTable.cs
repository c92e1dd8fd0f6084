/*
 * Loads only the visible flags, indexed by string id and kept sorted by order. A row counts as
 * visible only when its visible cell is exactly "True", in that letter case. Any other row is
 * skipped before its other columns are read.
 */
using System;
using System.Collections.Generic;
using Senia.Define;
using UnityEngine;
using UnityEngine.Assertions;
using System.Linq;
public class FlagTable : TableBase
{
    #region Field
    private const string FIELD_ID = "id";
    private const string FIELD_ICON = "icon";
    private const string FIELD_RANK_VISABLE = "visible";
    private const string FIELD_RANK_ORDER = "order";
    private const string FIELD_VISABLE_STR = "True";

    #endregion
    #region 상수

    public const string TABLE_NAME = "flag";
    #endregion


    #region 프로퍼티/인스턴스 필드/인덱서
    public Dictionary<string, FlagData> dicTableData = new Dictionary<string, FlagData>();
    public List<FlagData> listTableData = new List<FlagData>();

    #endregion
    #region 메서드
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
        {
            Dictionary<string, string> value = pair.Value;
            var visibleValue = (value[FIELD_RANK_VISABLE] == FIELD_VISABLE_STR) ? true : false;

            if (visibleValue)
            {
                FlagData data = new FlagData();
                data.visible = visibleValue;
                data.id = value[FIELD_ID];
                data.icon = value[FIELD_ICON];
                data.order = int.Parse(value[FIELD_RANK_ORDER]);

                dicTableData[data.id] = data;

                listTableData.Add(data);
                // The list is re-sorted after every addition. OrderBy is stable, so flags with
                // equal order keep the order in which they were loaded.
                listTableData = listTableData.OrderBy(x => x.order).ToList();

            }
        }
        Debug.Log("Setup: flagData dicTableData.Count=" + this.dicTableData.Count);
    }
    #endregion
}
