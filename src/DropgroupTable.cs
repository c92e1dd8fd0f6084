/*
 * Loads drop group rows and rolls drops from them. Setup parses rows into dicTableData by id and
 * into listTableData in load order. The lookup methods gather rows by dropGroupId, and
 * GetDropgroupDataListByDropGroupId uses them to roll each requested group. For each group, the
 * category of its first row decides whether one row is picked by weight or the first row is kept
 * by a percent chance. The type and category columns must name members of their enums.
 */
using System;
using System.Collections.Generic;
using Senia.Define;
using UnityEngine;

public class DropgroupTable : TableBase
{
    #region Field
    private const string FIELD_ID = "id";
    private const string FIELD_DROPGROUPID = "dropGroupId";
    private const string FIELD_TYPE = "type";
    private const string FIELD_ITEMID = "itemId";
    private const string FIELD_COUNT = "count";
    private const string FIELD_CATEGORY = "category";
    private const string FIELD_VALUE = "value";
    #endregion

    #region 상수
    public const string TABLE_NAME = "dropgroup";
    #endregion

    #region 프로퍼티/인스턴스 필드/인덱서
    public Dictionary<int, DropgroupData> dicTableData = new Dictionary<int, DropgroupData>();
    public List<DropgroupData> listTableData = new List<DropgroupData>();
    #endregion
    #region 메서드
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (KeyValuePair<string, Dictionary<string, string>> pair in dicTableObj)
        {
            Dictionary<string, string> value = pair.Value;
            DropgroupData data = new DropgroupData();
            data.id = int.Parse(value[FIELD_ID]);
            data.dropGroupId = int.Parse(value[FIELD_DROPGROUPID]);
            data.type = (DropgroupType)Enum.Parse(typeof(DropgroupType), value[FIELD_TYPE]);
            data.itemId = int.Parse(value[FIELD_ITEMID]);
            data.count = int.Parse(value[FIELD_COUNT]);
            data.category = (DropgroupCategory)Enum.Parse(typeof(DropgroupCategory), value[FIELD_CATEGORY]);
            data.value = int.Parse(value[FIELD_VALUE]);
            dicTableData[data.id] = data;
            listTableData.Add(data);
        }
		Debug.LogFormat("Setup: DropgroupTable dicTableData.Count={0}", dicTableData.Count);
    }

	/// <summary>
	/// Returns the first row in load order with this dropGroupId, or null when there is none.
	/// Unlike GetCharacterData, it logs nothing.
	/// </summary>
	public DropgroupData GetDropgroupData(int dropGroupId)
	{
		DropgroupData data = listTableData.Find(delegate (DropgroupData data2) {
			return data2.dropGroupId == dropGroupId;
		});

		return data;
	}

	/// <summary>
	/// Returns every row of the group in load order, or an empty list when there are none.
	/// </summary>
	public List<DropgroupData> GetDropgroup(int dropGroupId)
	{
		List<DropgroupData> dataList = listTableData.FindAll(delegate (DropgroupData data2) {
			return data2.dropGroupId == dropGroupId;
		});

		return dataList;
	}

	/// <summary>
	/// dropGroup에 따른 리스트 추출. weight와 chance에 따른 알고리즘이 적용되어 있다.
	/// </summary>
	/// <returns>The dropgroup data list by drop group identifier.</returns>
	/// <param name="arrayDropGroupId">Drop group identifiers.</param>
	public List<DropgroupData> GetDropgroupDataListByDropGroupId(int[] arrayDropGroupId, float partnerCardDrop = 1f)
	{
		List<DropgroupData> dataList = new List<DropgroupData>();

		foreach (int dropGroupId in arrayDropGroupId)
		{
			List<DropgroupData> list = GetDropgroup(dropGroupId);
			if (list.Count == 0)
			{
				Debug.LogError("can't find DropgroupData, dropGroupId=" + dropGroupId);
				continue;
			}

			switch (list[0].category)
			{
				// weight 적용
				case DropgroupCategory.weight:
					{
						// 전체 무게 합을 구한다
						int iCurrentWeight = 0;
						int iAllWeight = 0;
						foreach (DropgroupData data in list)
						{
							iAllWeight += data.value;
						}

						// 전체 무게 랜덤을 구한다
						int iRandWeight = UnityEngine.Random.Range(1, iAllWeight + 1);

						// 1~ 전체 무게 까지 돌아서 무게에 빠지는 경우 value에서 무게를 빼서
						foreach (DropgroupData data in list)
						{
							// The row picked is the first whose running total reaches the roll.
							// For example, with weights 10, 30 and 60 the total is 100; a roll of
							// 35 gives running totals 10 and then 40, so the second row is picked.
							iCurrentWeight += data.value;

							if (iCurrentWeight >= iRandWeight)
							{
								dataList.Add(data);
								break;
							}
						}
					}
					break;

				// 확률
				case DropgroupCategory.chances:
                    {
                        // The value is read as a percent scaled by 100. For example, 500 becomes
                        // 5.0, and the float roll from 0 to 100 must be 5.0 or less. Only list[0]
                        // can drop; any other rows in the group are ignored.
                        float chances = (float)list[0].value / 100.0f;
                        float f = UnityEngine.Random.Range(0f, 100f);
                        if (f <= chances)
                        {
                            dataList.Add(list[0]);
                        }
                    }
					break;

				// 파트너 카드 드랍유효도 증가
                case DropgroupCategory.cardChances:
                    {
                        float chances = (float)list[0].value / 100.0f;
                        float f = UnityEngine.Random.Range(0f, 100f);

                        // The multiplier is applied after the roll, to the threshold. With value
                        // 500 and partnerCardDrop 2, the threshold becomes 10.0, which doubles the
                        // chance.
                        chances *= partnerCardDrop;
                            
                        if (f <= chances)
                        {
                            dataList.Add(list[0]);
                        }
                    }
					break;

				default:
					Debug.LogError("list[0].category=" + list[0].category);
					break;
			}

		}

		return dataList;
	}
    #endregion
}
