using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Tutorial steps keyed by id, which is the TutorialManager.TUTORIAL_STEP value of the step.
/// </summary>
public class TutorialTable : TableBase
{
	public enum ArrowType {
		up,
		down,
		left,
		right,
		none,
	}

	public Dictionary<int, TutorialData> dicTableData = new Dictionary<int, TutorialData>();

	public const string TABLE_NAME = "tutorial";

	//-----field name in csv define start
	private const string FIELD_ID = "id";
	private const string FIELD_TARGETNAME = "targetname";
	private const string FIELD_ARROW = "arrow";
	private const string FIELD_ARROW_POSITION = "arrowPosition";
	private const string FIELD_WINDOWS_POSITION = "windowsPosition";
	private const string FIELD_TEXT = "text";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			TutorialData data = new TutorialData();
			data.id = int.Parse(info[FIELD_ID]);
			// "0" means the step points at no object.
			data.targetname = info[FIELD_TARGETNAME] == FIELD_EMPTY ? string.Empty : info[FIELD_TARGETNAME];
			data.arrow = (ArrowType)Enum.Parse(typeof(ArrowType), info[FIELD_ARROW]);
			data.arrowPosition = ParsePosition(info[FIELD_ARROW_POSITION]);
			data.windowsPosition = ParsePosition(info[FIELD_WINDOWS_POSITION]);
			data.text = LocalizationManager.instance.GetString(info[FIELD_TEXT]);

			dicTableData[data.id] = data;
		}
		Debug.LogFormat("Setup: TutorialTable dicTableData.Count={0}", dicTableData.Count);
	}

	// Positions are "x;y", for example "0;-300".
	private Vector2 ParsePosition(string value)
	{
		string[] arr = value.Split(';');
		return new Vector2(float.Parse(arr[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(arr[1], System.Globalization.CultureInfo.InvariantCulture));
	}
}
