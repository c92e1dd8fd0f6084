/*
 * Parses mob definitions into MobData keyed by mob id: a localized name, a model, two lists of
 * drop group ids, float stat multipliers, an element and an hp bar style. Drop-group cells are
 * split on ';' into int arrays. Multipliers use invariant-culture float parsing, and enum cells
 * are parsed by name or number. Setup only stores rows; lookups go through dicTableData.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;

public class MobData {
	public int mobid;
	public string mobname;
	public string model;
	/// <summary>
	/// Parsed from a ';'-separated cell, so its length equals the number of entries.
	/// </summary>
	public int[] dropGroupId;
	public int[] dropGroupIdFirst;
	public float hpMod;
	public float atkMod;
	public float defMod;
	public float sdefMod;
	public float spMod;
	public int spNumMod;
	public float aspd;
	public SeniaElement element;
	public MobHpBarType hpbar;
	public int hpbarNum;
}

public class MobTable : TableBase
{
	public Dictionary<int, MobData> dicTableData = new Dictionary<int, MobData>();

	public const string TABLE_NAME = "mob";

	//-----field name in csv define start
	private const string FIELD_MOBID = "mobid";
	private const string FIELD_MOBNAME = "mobname";
	private const string FIELD_MODEL = "model";
	private const string FIELD_DROPGROUPID = "dropGroupId";
	private const string FIELD_DROPGROUPID_FIRST = "dropGroupIdFirst";
	private const string FIELD_HP_MOD = "hpMod";
	private const string FIELD_ATK_MOD = "atkMod";
	private const string FIELD_DEF_MOD = "defMod";
	private const string FIELD_SDEF_MOD = "sdefMod";
	private const string FIELD_SP_MOD = "spMod";
	private const string FIELD_SPNUM_MOD = "spNumMod";
	private const string FIELD_ASPD = "aspd";
	private const string FIELD_ELEMENT = "element";
	private const string FIELD_HPBAR = "hpbar";
	private const string FIELD_HPBARNUM = "hpbarNum";
	//-----field name in csv define end

	public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
	{
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dicTableObj)
		{
			Dictionary<string, string> info = kvp.Value;
			MobData data = new MobData();
			data.mobid = int.Parse(info[FIELD_MOBID]);
			data.mobname = LocalizationManager.instance.GetString(info[FIELD_MOBNAME]);
			data.model = info[FIELD_MODEL];

			// Example: "101;102" gives {101, 102} and "7" gives {7}. An empty cell or a trailing
			// ';' leaves an empty piece, which int.Parse rejects.
			string[] dropGroupIdArr = info[FIELD_DROPGROUPID].Split(';');
			data.dropGroupId = new int[dropGroupIdArr.Length];
			for(int i = 0 ; i < dropGroupIdArr.Length ; i++){
				data.dropGroupId[i] = int.Parse(dropGroupIdArr[i]);
			}

			// Reuses the array variable for the first-drop column, which is parsed the same way.
			dropGroupIdArr = info[FIELD_DROPGROUPID_FIRST].Split(';');
			data.dropGroupIdFirst = new int[dropGroupIdArr.Length];
			for(int i = 0 ; i < dropGroupIdArr.Length ; i++){
				data.dropGroupIdFirst[i] = int.Parse(dropGroupIdArr[i]);
			}

			// Multipliers are parsed with the invariant culture, so "1.5" reads the same in
			// every locale.
			data.hpMod = float.Parse(info[FIELD_HP_MOD], CultureInfo.InvariantCulture);
			data.atkMod = float.Parse(info[FIELD_ATK_MOD], CultureInfo.InvariantCulture);
			data.defMod = float.Parse(info[FIELD_DEF_MOD], CultureInfo.InvariantCulture);
			data.sdefMod = float.Parse(info[FIELD_SDEF_MOD], CultureInfo.InvariantCulture);
			data.spMod = float.Parse(info[FIELD_SP_MOD], CultureInfo.InvariantCulture);
			// This column is an integer, unlike the float multipliers around it.
			data.spNumMod = int.Parse(info[FIELD_SPNUM_MOD]);
			data.aspd = float.Parse(info[FIELD_ASPD], CultureInfo.InvariantCulture);
			// Both enum cells accept a member name or number; unknown values throw.
			data.element = (SeniaElement)Enum.Parse(typeof(SeniaElement), info[FIELD_ELEMENT]);
			data.hpbar = (MobHpBarType)Enum.Parse(typeof(MobHpBarType), info[FIELD_HPBAR]);
			data.hpbarNum = int.Parse(info[FIELD_HPBARNUM]);

			// Keyed by mobid; a repeated id replaces the earlier row.
			dicTableData[data.mobid] = data;
		}
		Debug.Log("Setup: MobTable dicTableData.Count=" + dicTableData.Count);
	}

}
