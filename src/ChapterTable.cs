using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// One chapter row. unlockText stays null when the source cell is empty.
/// </summary>
public class ChapterData {
    public int id;
    public string title;
	public string name;
    public int order;
    public int visible;
	public ChapterTable.Tab tab;
	public string unlockText;
    public string banner;
    public string chara;
}

public class ChapterTable : TableBase {
	private const string FIELD_ID = "id";
	private const string FIELD_TITLE = "title";
	private const string FIELD_NAME = "name";
	private const string FIELD_ORDER = "order";
	private const string FIELD_VISIBLE = "visible";
	private const string FIELD_TAB = "tab";
	private const string FIELD_UNLOCK_TEXT = "unlockText";
	private const string FIELD_BANNER = "banner";
	private const string FIELD_CHARA = "chara";

    public const string TABLE_NAME = "chapter";
    public Dictionary<int, ChapterData> dicTableData = new Dictionary<int, ChapterData>();
    public List<ChapterData> listTableData = new List<ChapterData>();
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj) {
        foreach (var csvData in dicTableObj) {
			Dictionary<string, string> obj = csvData.Value;
            ChapterData data = new ChapterData();
			data.id = int.Parse(obj[FIELD_ID]);
			data.title = LocalizationManager.instance.GetString(obj[FIELD_TITLE]);
			data.name = LocalizationManager.instance.GetString(obj[FIELD_NAME]);
			data.order = int.Parse(obj[FIELD_ORDER]);
			data.visible = int.Parse(obj[FIELD_VISIBLE]);
			data.tab = (Tab)Enum.Parse(typeof(Tab), obj[FIELD_TAB]);
			// An empty key is not localized, so unlockText remains null rather than a lookup
			// result.
			if (obj[FIELD_UNLOCK_TEXT].Length > 0) {
				data.unlockText = LocalizationManager.instance.GetString(obj[FIELD_UNLOCK_TEXT]);
			}
			data.banner = obj[FIELD_BANNER];
			data.chara = obj[FIELD_CHARA];
            dicTableData[data.id] = data;
            listTableData.Add(data);
        }
		Debug.LogFormat("Setup: Chapter dicTableData.Count={0}", dicTableData.Count);
    }
	
	/// <summary>
	/// Only rows with visible exactly 1 are listed. They come back in table row order, not sorted
	/// by order.
	/// </summary>
	public List<ChapterData> GetChapterDataList(Tab p_tab) {
		return listTableData.FindAll(x => x.visible == 1 && x.tab == p_tab);
	}

	public enum Tab {
		main,
		sub
	}
}
