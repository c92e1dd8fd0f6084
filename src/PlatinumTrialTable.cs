/*
 * Loads platinum trial stage rows into PlatinumTrialData, indexed by id in dicTableData and kept
 * in load order in listTableData, and reports whether an area id belongs to any trial.
 * IsPlatinumTrialArea reads only the list, so it returns false for every area until Setup has run.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Linq;
using System;

public class PlatinumTrialData
{
    public int id;
    public int trialGroupId;
    public string name;
    public int rank;
    public int level;
    public int wavePoint;
    public int clearPoint;
    public int areaId;
    public string banner;
}

public class PlatinumTrialTable : TableBase
{
    const string FIELD_ID = "id";
    const string FIELD_TRIALGROUP_ID = "trialGroupId";  //스테이지 묶음 ID
    const string FIELD_NAME = "name";
    const string FIELD_RANK = "rank"; //기준 마계력
    const string FIELD_LEVEL = "level"; //기준 레벨
    const string FIELD_WAVE_POINT = "wavePoint";    //웨이브 당 획득 점수
    const string FIELD_CLEAR_POINT = "clearPoint";  //트라이얼 클리어 점수
    const string FIELD_AREA_ID = "areaId";          //구역(CopyGroup) ID
    const string FIELD_BANNER = "banner";

    public const string TABLE_NAME = "platinumTrial";

    public Dictionary<int, PlatinumTrialData> dicTableData = new Dictionary<int, PlatinumTrialData>();
    public List<PlatinumTrialData> listTableData = new List<PlatinumTrialData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (KeyValuePair<string, Dictionary<string, string>> m in dicTableObj)
        {
            Dictionary<string, string> valueDicData = m.Value;
            var one = new PlatinumTrialData();
            one.id = int.Parse(valueDicData[FIELD_ID]);
            one.trialGroupId = int.Parse(valueDicData[FIELD_TRIALGROUP_ID]);
            // name and banner are kept as raw cell text.
            one.name = valueDicData[FIELD_NAME];
            one.rank = int.Parse(valueDicData[FIELD_RANK]);
            one.level = int.Parse(valueDicData[FIELD_LEVEL]);
            one.wavePoint = int.Parse(valueDicData[FIELD_WAVE_POINT]);
            one.clearPoint = int.Parse(valueDicData[FIELD_CLEAR_POINT]);
            one.areaId = int.Parse(valueDicData[FIELD_AREA_ID]);
            one.banner = valueDicData[FIELD_BANNER];

            // Duplicate ids overwrite here but stay as separate entries in the list.
            dicTableData[one.id] = one;
            listTableData.Add(one);
        }

        Debug.Log("Setup: PlatinumTrialData dicTableData.Count=" + dicTableData.Count);
    }

    public bool IsPlatinumTrialArea(int p_areaId)
    {
        // Linear scan of the list. Several trials may share an areaId, and Find stops at the
        // first, which is enough because only presence matters. For example, areaId 5 gives true
        // if any row has areaId 5; otherwise Find yields null and the method returns false.
        var data = listTableData.Find(x => x.areaId == p_areaId);
        return (null != data);
    }
}
