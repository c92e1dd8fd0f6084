/*
 * Loads story sections into SectionData. Setup localises the title and the name, keeps dialog as
 * its raw category text, and stores each row by id and in the list. GetSectionDataList then
 * filters the list by chapter.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Story sections keyed by id; the list keeps file order, which is the order within a chapter.
/// </summary>
public class SectionTable : TableBase
{
	private const string FIELD_ID = "id";
	private const string FIELD_CHAPTER_ID = "chapterId";
	private const string FIELD_TITLE = "title";
	private const string FIELD_NAME = "name";
	private const string FIELD_DIALOG = "dialog";
	private const string FIELD_REQ_ID = "reqId";
	private const string FIELD_REQ_VALUE = "reqValue";
	private const string FIELD_UNLOCK_TEXT = "unlockText";

	public const string TABLE_NAME = "section";
	public Dictionary<int, SectionData> dicTableData = new Dictionary<int, SectionData>();
	public List<SectionData> listTableData = new List<SectionData>();

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj) {
		foreach (var csvData in dicTableObj) {
			Dictionary<string, string> obj = csvData.Value;
			SectionData data = new SectionData();
			data.id = int.Parse(obj[FIELD_ID]);
			data.chapterId = int.Parse(obj[FIELD_CHAPTER_ID]);
			data.title = LocalizationManager.instance.GetString(obj[FIELD_TITLE]);
			data.name = LocalizationManager.instance.GetString(obj[FIELD_NAME]);
			// Dialog is not localised, because it is a category key rather than shown text.
			data.dialog = obj[FIELD_DIALOG];
			data.reqId = int.Parse(obj[FIELD_REQ_ID]);
			data.reqValue = int.Parse(obj[FIELD_REQ_VALUE]);
			// An empty unlockText cell leaves the field null instead of looking it up, so readers
			// must handle null. The column itself must still exist, or the indexer throws.
			if (obj[FIELD_UNLOCK_TEXT].Length > 0) {
				data.unlockText = LocalizationManager.instance.GetString(obj[FIELD_UNLOCK_TEXT]);
			}
			dicTableData[data.id] = data;
			listTableData.Add(data);
		}
		Debug.LogFormat("Setup: SectionTable dicTableData.Count={0}", dicTableData.Count);
	}

	/// <summary>
	/// Returns a new list in list order; a chapter with no sections gives an empty list.
	/// </summary>
	public List<SectionData> GetSectionDataList(int chapterId) {
		return listTableData.FindAll(x => x.chapterId == chapterId);
	}
}
