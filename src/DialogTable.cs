/*
 * Loads dialog rows from raw string tables and groups them by category. Setup skips test rows,
 * copies every column as a plain string with no parsing, and appends each row to the list for its
 * category in dicTableData. Because the key is the category, dicTableData.Count, which is logged,
 * counts categories rather than rows. Rows keep the order the input was enumerated.
 */
using System;
using System.Collections.Generic;
using Senia.Define;
using UnityEngine;
using UnityEngine.Assertions;

public class DialogTable : TableBase
{
	#region Field
	private const string FIELD_ID = "id";
	private const string FIELD_CATEGORY = "category";
	private const string FIELD_TYPE = "type";
	private const string FIELD_NOTE = "note";
	private const string FIELD_VALUE0 = "value0";
	private const string FIELD_VALUE1 = "value1";
	private const string FIELD_VALUE2 = "value2";
	private const string FIELD_VALUE3 = "value3";
	private const string FIELD_VALUE4 = "value4";
	private const string FIELD_VALUE5 = "value5";
	private const string FIELD_ENGLISH_VALUE0 = "english_value0";
	private const string FIELD_ENGLISH_VALUE1 = "english_value1";
    private const string FIELD_JAPANESE_VALUE0 = "japanese_value0";
    private const string FIELD_JAPANESE_VALUE1 = "japanese_value1";
    private const string FIELD_CHINESE_VALUE0 = "chinese_cn_value0";
    private const string FIELD_CHINESE_VALUE1 = "chinese_cn_value1";
    private const string FIELD_KOREAN_VALUE0 = "korean_value0";
    private const string FIELD_KOREAN_VALUE1 = "korean_value1";
	/// <summary>
	/// The skip check in Setup compares against this with ordinary string equality, so only a
	/// category exactly equal to it, in the same letter case, is dropped.
	/// </summary>
	private const string FIELD_TEST = "TEST";
    #endregion

    #region 상수
    public const string TABLE_NAME = "dialog";
	#endregion

	#region 프로퍼티/인스턴스 필드/인덱서
	public Dictionary<string, List<DialogData>> dicTableData = new Dictionary<string, List<DialogData>>();		
	#endregion
	#region 메서드
	/// <summary>
	/// The category check runs before the other columns are read, so a skipped row still needs a
	/// category column but needs no other column. Ids are not checked for uniqueness: two rows with
	/// the same id are both kept.
	/// </summary>
	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
		{
			Dictionary<string, string> value = pair.Value;
			
			// 테스트로 시작하는 데이터는 미리 제거시킨다
			if (value[FIELD_CATEGORY] == FIELD_TEST)
				continue;
			
			DialogData data = new DialogData();
			data.id = value[FIELD_ID];
			data.category = value[FIELD_CATEGORY];
			data.type = value[FIELD_TYPE];
			data.note = value[FIELD_NOTE];
			data.value0 = value[FIELD_VALUE0];
			data.value1 = value[FIELD_VALUE1];
			data.value2 = value[FIELD_VALUE2];
			data.value3 = value[FIELD_VALUE3];
			data.value4 = value[FIELD_VALUE4];
			data.value5 = value[FIELD_VALUE5];
			data.english_value0 = value[FIELD_ENGLISH_VALUE0];
			data.english_value1 = value[FIELD_ENGLISH_VALUE1];
            data.japanese_value0 = value[FIELD_JAPANESE_VALUE0];
            data.japanese_value1 = value[FIELD_JAPANESE_VALUE1];
            data.chinese_cn_value0 = value[FIELD_CHINESE_VALUE0];
            data.chinese_cn_value1 = value[FIELD_CHINESE_VALUE1];
            data.korean_value0 = value[FIELD_KOREAN_VALUE0];
            data.korean_value1 = value[FIELD_KOREAN_VALUE1];

			// 카테고리 기반으로 dicTableData를 구성한다.
			if (!dicTableData.ContainsKey(data.category))
			{
				// Each category gets its list the first time it is seen; later rows in that
				// category are appended to it.
				dicTableData.Add(data.category, new List<DialogData>());
			}
			dicTableData[data.category].Add(data);
		}
        Debug.LogFormat("Setup: DialogTable dicTableData.Count={0}", dicTableData.Count);
	}
    #endregion
}
