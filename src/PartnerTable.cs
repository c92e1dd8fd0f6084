/*
 * Parses the partner sheet into PartnerData records, resolving display text through
 * LocalizationManager, parsing floats with the invariant culture and parsing enum columns by name.
 * Each row is stored twice: in dicTableData by cardid and in listTableData in load order, which
 * the two filter methods scan. Setup must run first, and it needs LocalizationManager.instance
 * ready because every name, skill text and source description passes through it.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One partner row; Setup fills every field except battleRank and sortOrder, which stay 0 after
/// loading.
/// </summary>
public class PartnerData
{
    public int cardid;
    public string name;
    public string model;
    public string icon;
    public int star;
    public SeniaElement element;
    public float atkmod;
    public float atkpen;
    public string skill1name;
    public string skill1des;
    public string skill1icon;
    public PartnerSkillType skill1type;
    public float skill1value;
    public int skill1getrank;
    public string skill2name;
    public string skill2des;
    public string skill2icon;
    public PartnerSkillType skill2type;
    public float skill2value;
    public int skill2getrank;
    public int visible;
    public int order;

    public string sourceDes;
    public string tachie;

    public int battleRank;
    public int sortOrder;
}


public class PartnerTable : TableBase
{
    const string FIELD_CARDID = "cardid";
    const string FIELD_NAME = "name";
    const string FIELD_MODEL = "model";
    const string FIELD_ICON = "icon";
    const string FIELD_STAR = "star";
    const string FIELD_ELEMENT = "element";
    const string FIELD_ATKMOD = "atkmod";
    const string FIELD_ATKPEN = "atkpen";
    const string FIELD_SKILLNAME_1 = "skill1name";
    const string FIELD_SKILLDES_1 = "skill1des";
    const string FIELD_SKILLICON_1 = "skill1icon";
    const string FIELD_SKILLTYPE_1 = "skill1type";
    const string FIELD_SKILLVALUE_1 = "skill1value";
    const string FIELD_SKILLGETRANK_1 = "skill1getrank";
    const string FIELD_SKILLNAME_2 = "skill2name";
    const string FIELD_SKILLDES_2 = "skill2des";
    const string FIELD_SKILLICON_2 = "skill2icon";
    const string FIELD_SKILLTYPE_2 = "skill2type";
    const string FIELD_SKILLVALUE_2 = "skill2value";
    const string FIELD_SKILLGETRANK_2 = "skill2getrank";
    const string FIELD_VISABLE = "visible";
    const string FIELD_ORDER = "order";    
    const string FIELD_SOURCE_DES = "sourceDes";
    const string FIELD_TACHIE = "tachie";

    public const string TABLE_NAME = "partner";

    /// <summary>
    /// Keyed by cardid. If two rows share a cardid, the later-enumerated one replaces the earlier
    /// one here, while both stay in listTableData.
    /// </summary>
    public Dictionary<int, PartnerData> dicTableData = new Dictionary<int, PartnerData>();

    public List<PartnerData> listTableData = new List<PartnerData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (KeyValuePair<string, Dictionary<string, string>> m in dicTableObj)
        {
            Dictionary<string, string> valueDicData = m.Value;
            var one = new PartnerData();
            one.cardid = int.Parse(valueDicData[FIELD_CARDID]);
            // The name cell is a localization key, so the stored name is whatever GetString
            // returns for it, not the raw cell.
            one.name = LocalizationManager.instance.GetString(valueDicData[FIELD_NAME], false);
            one.model = valueDicData[FIELD_MODEL];
            one.icon = valueDicData[FIELD_ICON];
            one.star = int.Parse(valueDicData[FIELD_STAR]);
            // Enum.Parse is case-sensitive and throws ArgumentException for a cell that is neither
            // a SeniaElement name nor a number, which stops the load.
            one.element = (SeniaElement)System.Enum.Parse(typeof(SeniaElement), valueDicData[FIELD_ELEMENT]);
            // The invariant culture keeps '.' as the decimal point on every device locale, so 1.5
            // parses the same everywhere; the int columns use int.Parse with the current culture.
            one.atkmod = float.Parse(valueDicData[FIELD_ATKMOD], System.Globalization.CultureInfo.InvariantCulture);
            one.atkpen = float.Parse(valueDicData[FIELD_ATKPEN], System.Globalization.CultureInfo.InvariantCulture);
            one.skill1name = LocalizationManager.instance.GetString(valueDicData[FIELD_SKILLNAME_1], false);
            one.skill1des = LocalizationManager.instance.GetString(valueDicData[FIELD_SKILLDES_1], false);
            one.skill1icon = valueDicData[FIELD_SKILLICON_1];
            one.skill1type = (PartnerSkillType)System.Enum.Parse(typeof(PartnerSkillType), valueDicData[FIELD_SKILLTYPE_1]);
            one.skill1value = float.Parse(valueDicData[FIELD_SKILLVALUE_1], System.Globalization.CultureInfo.InvariantCulture);
            one.skill1getrank = int.Parse(valueDicData[FIELD_SKILLGETRANK_1]);
            one.skill2name = LocalizationManager.instance.GetString(valueDicData[FIELD_SKILLNAME_2], false);
            one.skill2des = LocalizationManager.instance.GetString(valueDicData[FIELD_SKILLDES_2], false);
            one.skill2icon = valueDicData[FIELD_SKILLICON_2];
            one.skill2type = (PartnerSkillType)System.Enum.Parse(typeof(PartnerSkillType), valueDicData[FIELD_SKILLTYPE_2]);
            one.skill2value = float.Parse(valueDicData[FIELD_SKILLVALUE_2], System.Globalization.CultureInfo.InvariantCulture);
            one.skill2getrank = int.Parse(valueDicData[FIELD_SKILLGETRANK_2]);
            // Only a visible value of exactly 1 counts as shown in the filters below; 0, 2 or any
            // other number is hidden.
            one.visible = int.Parse(valueDicData[FIELD_VISABLE]);
            one.order = int.Parse(valueDicData[FIELD_ORDER]);
            one.sourceDes = LocalizationManager.instance.GetString(valueDicData[FIELD_SOURCE_DES], false);
            one.tachie = valueDicData[FIELD_TACHIE];
            dicTableData[one.cardid] = one;
            // The list keeps enumeration order and one entry per row, and the filter methods
            // return results in that order.
            listTableData.Add(one);
        }

        Debug.LogFormat("Setup: PartnerTable dicTableData.Count={0}", dicTableData.Count);
    }

    public List<PartnerData> GetVisablePartnerData()
    {
        // FindAll builds a new list on each call, so callers can reorder it without touching
        // listTableData; the PartnerData objects themselves are shared.
        return listTableData.FindAll(x => x.visible == 1);
    }

    public List<PartnerData> GetPartberDataByRank(int p_star)
    {
        // Filters on star: p_star 3 returns every visible partner whose star is 3, and a value
        // with no match gives an empty list.
        return listTableData.FindAll(x => x.visible == 1 && x.star == p_star);
    }
}
