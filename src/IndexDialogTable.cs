/*
 * Loads index dialog lines and picks those a player has unlocked. Setup parses the numeric columns
 * and turns the text key into a localized string during loading. Each line is stored by id and in
 * load order. GetSelectDialogDataList filters by set id and by progress, so its result depends on
 * player state at the time of the call.
 */
using System;
using System.Collections.Generic;
using Senia.Define;
using UnityEngine;
using UnityEngine.Assertions;

public class IndexDialogTable : TableBase
{
    #region Field
    private const string FIELD_ID = "id";
    private const string FIELD_INDEX_SET_ID = "indexSetId";
    private const string FIELD_REQ_AREA_ID = "reqAreaId";
    private const string FIELD_WEIGHT = "weight";
    private const string FIELD_TEXT = "text";
    private const string FIELD_ANIM_MOUTH_SPEAK = "anim_mouth_speak";
    private const string FIELD_ANIM_MOUTH = "anim_mouth";
    private const string FIELD_ANIM_EYE = "anim_eye";
    #endregion

    #region 상수
    public const string TABLE_NAME = "indexDialog";
    #endregion

    #region 프로퍼티/인스턴스 필드/인덱서
    public Dictionary<int, IndexDialogData> dicTableData = new Dictionary<int, IndexDialogData>();
    public List<IndexDialogData> listTableData = new List<IndexDialogData>();
    #endregion
    #region 메서드
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
        {
            Dictionary<string, string> value = pair.Value;

            IndexDialogData data = new IndexDialogData();

            data.id = int.Parse(value[FIELD_ID]);
            data.indexSetId = int.Parse(value[FIELD_INDEX_SET_ID]);
            data.reqAreaId = int.Parse(value[FIELD_REQ_AREA_ID]);
            data.weight = int.Parse(value[FIELD_WEIGHT]);
            // The text is localized once here, so lines keep the language that was active when
            // Setup ran.
            data.text = LocalizationManager.instance.GetString(value[FIELD_TEXT], false);
            data.anim_mouth_speak = value[FIELD_ANIM_MOUTH_SPEAK];
            data.anim_mouth = value[FIELD_ANIM_MOUTH];
            data.anim_eye = value[FIELD_ANIM_EYE];

            dicTableData[data.id] = data;
            listTableData.Add(data);
        }
        Debug.LogFormat("Setup: IndexDialog dicTableData.Count={0}", dicTableData.Count);
    }

    /// <summary>
    /// A line is kept when its reqAreaId is at most the player's ClearAreaMaxId, which is read anew
    /// on each call. For example, with ClearAreaMaxId 5, lines needing areas 3 and 7 yield only the
    /// first. Weight is not used here.
    /// </summary>
    public List<IndexDialogData> GetSelectDialogDataList(int p_indexSetId)
    {
        return listTableData.FindAll(delegate (IndexDialogData x) {
            return x.indexSetId == p_indexSetId && SeniaPlayerData.instance.ClearAreaMaxId >= x.reqAreaId;
        });
    }
    #endregion
}
