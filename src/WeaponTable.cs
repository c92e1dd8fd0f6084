/*
 * Builds the weapon lookup from raw table rows, where each row is a map from column name to string
 * value. Setup turns each row into a WeaponData, parsing numbers and enums and looking up
 * localized text for names and skill descriptions. It stores each result in dicTableData, keyed by
 * id, and TipManager reads weapon data from there by equipped id.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponTable : TableBase {
	public const int FIELD_EMPTY_ID=-1;
	/// <summary>
	/// TipManager loops over this many equip slots, so each character's equip list needs at least
	/// this many entries.
	/// </summary>
	public const int MAX_CHARACTER_EQUIP_SOLT = 5;

	private const string FIELD_ID = "id";
	private const string FIELD_NAME = "name";
	private const string FIELD_LIMITLV = "limitLv";
	private const string FIELD_MAXLV = "maxlevel";
	private const string FIELD_STAR = "star";
	private const string FIELD_CATEGORY = "category";
	private const string FIELD_ELEMENT = "element";
	private const string FIELD_ATKMOD = "atkMod";
	private const string FIELD_SPMOD = "spMod";
	private const string FIELD_SKILL1NAME = "skill1name";
	private const string FIELD_SKILL1DES = "skill1des";
	private const string FIELD_SKILL1ICON = "skill1icon";
	private const string FIELD_SKILL1TYPE = "skill1type";
	private const string FIELD_SKILL1VALUE = "skill1value";
	private const string FIELD_SKILL2NAME = "skill2name";
	private const string FIELD_SKILL2DES = "skill2des";
	private const string FIELD_SKILL2ICON = "skill2icon";
	private const string FIELD_SKILL2TYPE = "skill2type";
	private const string FIELD_SKILL2VALUE = "skill2value";
	private const string FIELD_ICON = "icon";
	private const string FIELD_LIMITWEAPONID = "limitWeaponId";
	private const string FIELD_LIMITITEMID1 = "limitItemId1";
	private const string FIELD_COUNT1 = "count1";
	private const string FIELD_LIMITITEMID2 = "limitItemId2";
	private const string FIELD_COUNT2 = "count2";
	private const string FIELD_LIMITITEMID3 = "limitItemId3";
	private const string FIELD_COUNT3 = "count3";
	private const string FIELD_UNDODROPGROUP_ID = "undoDropGroupId";
	private const string FIELD_BONUSATK = "bonusAtk";

	/// <summary>
	/// Used for weapons with a nonzero limitLv. For example, limitLv 3 gives "R3 " followed by the
	/// localized name.
	/// </summary>
	private const string FIELD_LIMLT_TITLE = "R{0} {1}";
	public const string TABLE_NAME = "weapon";

	public Dictionary <int, WeaponData>dicTableData = new Dictionary<int, WeaponData> ();

	public WeaponTable () : base () {}

	/// <summary>
	/// Every row must contain every field listed above. A missing column throws
	/// KeyNotFoundException, and a malformed number or enum name throws from Parse, which aborts
	/// the whole setup. Decimals are read with the invariant culture.
	/// </summary>
	public override void Setup( Dictionary<string, Dictionary<string, string>> dicTableObj ) {
		foreach (KeyValuePair<string, Dictionary<string, string>> pairData in dicTableObj) {
			Dictionary<string,string> data = pairData.Value;

			WeaponData weaponData = new WeaponData ();
			weaponData.id = int.Parse (data [FIELD_ID]);
			weaponData.limitLv = int.Parse (data [FIELD_LIMITLV]);
			if (weaponData.limitLv != 0) {
				weaponData.name = string.Format (FIELD_LIMLT_TITLE, weaponData.limitLv, LocalizationManager.instance.GetString (data [FIELD_NAME], false));
			} else {
				weaponData.name = LocalizationManager.instance.GetString (data [FIELD_NAME], false);
			}
			
			weaponData.maxlevel = int.Parse (data [FIELD_MAXLV]);
			weaponData.star = int.Parse (data [FIELD_STAR]);

			weaponData.category = (WeaponCategory)System.Enum.Parse (typeof(WeaponCategory), data [FIELD_CATEGORY]);
			weaponData.element = (SeniaElement)System.Enum.Parse (typeof(SeniaElement), data [FIELD_ELEMENT]);

			weaponData.atkMod = float.Parse (data [FIELD_ATKMOD], System.Globalization.CultureInfo.InvariantCulture);
			weaponData.spMod = float.Parse (data [FIELD_SPMOD], System.Globalization.CultureInfo.InvariantCulture);

			// A skill1name of "-1" leaves both the skill name and its description empty, so the
			// description key is never looked up. The icon, type and value columns are still
			// parsed, so they must hold valid values.
			if (data [FIELD_SKILL1NAME] == "-1") {
				weaponData.skill1name = string.Empty;
				weaponData.skill1des = string.Empty;
			} else {
				weaponData.skill1name = LocalizationManager.instance.GetString (data [FIELD_SKILL1NAME], false);
				weaponData.skill1des = LocalizationManager.instance.GetString (data [FIELD_SKILL1DES], false);
			}

			weaponData.skill1icon = data [FIELD_SKILL1ICON];
			weaponData.skill1type = (WeaponSkillType)System.Enum.Parse (typeof(WeaponSkillType), data [FIELD_SKILL1TYPE]);
			weaponData.skill1value = float.Parse (data [FIELD_SKILL1VALUE], System.Globalization.CultureInfo.InvariantCulture);

			// A skill2name of "-1" works the same way as it does for skill 1: the name and
			// description stay empty, but the remaining skill 2 columns must still parse.
			if (data [FIELD_SKILL2NAME] == "-1") {
				weaponData.skill2name = string.Empty;
				weaponData.skill2des = string.Empty;
			} else {
				weaponData.skill2name = LocalizationManager.instance.GetString (data [FIELD_SKILL2NAME], false);
				weaponData.skill2des = LocalizationManager.instance.GetString (data [FIELD_SKILL2DES], false);
			}
			
			weaponData.skill2icon = data [FIELD_SKILL2ICON];
			weaponData.skill2type = (WeaponSkillType)System.Enum.Parse (typeof(WeaponSkillType), data [FIELD_SKILL2TYPE]);
			weaponData.skill2value = float.Parse (data [FIELD_SKILL2VALUE], System.Globalization.CultureInfo.InvariantCulture);

			weaponData.icon = data [FIELD_ICON];
			weaponData.limitWeaponId = int.Parse (data [FIELD_LIMITWEAPONID]);
			weaponData.limitItemId1 = int.Parse (data [FIELD_LIMITITEMID1]);
			weaponData.count1 = int.Parse (data [FIELD_COUNT1]);
			weaponData.limitItemId2 = int.Parse (data [FIELD_LIMITITEMID2]);
			weaponData.count2 = int.Parse (data [FIELD_COUNT2]);
			weaponData.limitItemId3 = int.Parse (data [FIELD_LIMITITEMID3]);
			weaponData.count3 = int.Parse (data [FIELD_COUNT3]);

			weaponData.undoDropGroupId = new List<int> ();
			// A value such as "2;7" becomes the list [2, 7]. Every piece must be an integer, so an
			// empty piece makes int.Parse throw.
			string[] strs = data [FIELD_UNDODROPGROUP_ID].Split (';');
			for (int i = 0; i < strs.Length; i++) {
				weaponData.undoDropGroupId.Add (int.Parse (strs [i]));
			}

			weaponData.bonusAtk = int.Parse (data [FIELD_BONUSATK]);

			// Indexer assignment means a later row with the same id replaces the earlier one
			// instead of throwing.
			dicTableData [weaponData.id] = weaponData;
		}

		Debug.Log ("Setup: WeaponTable dicTableData.Count=" + dicTableData.Count);
	}
}
