/*
 * Loads the partner rank-up sheet into PartnerRankupData records keyed by rank, then returns a
 * per-star value for a given rank. Setup must run before either getter, because both index
 * dicTableData directly. Each getter maps star 1 to 5 onto the matching numbered field of that
 * rank's record.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class PartnerRankupTable : TableBase
{
    const string FIELD_RANK = "rank";
    const string FIELD_CARDSTAR_1 = "card_star1";
    const string FIELD_CARDSTAR_2 = "card_star2";
    const string FIELD_CARDSTAR_3 = "card_star3";
    const string FIELD_CARDSTAR_4 = "card_star4";
    const string FIELD_CARDSTAR_5 = "card_star5";
    const string FIELD_ATKSTAR_1 = "atk_star1";
    const string FIELD_ATKSTAR_2 = "atk_star2";
    const string FIELD_ATKSTAR_3 = "atk_star3";
    const string FIELD_ATKSTAR_4 = "atk_star4";
    const string FIELD_ATKSTAR_5 = "atk_star5";

    public const string TABLE_NAME = "partner_rankup";

    /// <summary>
    /// Filled only by Setup; calling Setup again adds to or overwrites existing entries rather than
    /// clearing them.
    /// </summary>
    public Dictionary<int, PartnerRankupData> dicTableData = new Dictionary<int, PartnerRankupData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (KeyValuePair<string, Dictionary<string, string>> m in dicTableObj)
        {
            Dictionary<string, string> valueDicData = m.Value;
            var one = new PartnerRankupData();
            // A missing column throws from the indexer and a non-numeric cell throws from
            // int.Parse, so one bad row stops the whole load.
            one.rank = int.Parse(valueDicData[FIELD_RANK]);
            one.card_star1 = int.Parse(valueDicData[FIELD_CARDSTAR_1]);
            one.card_star2 = int.Parse(valueDicData[FIELD_CARDSTAR_2]);
            one.card_star3 = int.Parse(valueDicData[FIELD_CARDSTAR_3]);
            one.card_star4 = int.Parse(valueDicData[FIELD_CARDSTAR_4]);
            one.card_star5 = int.Parse(valueDicData[FIELD_CARDSTAR_5]);
            one.atk_star1 = int.Parse(valueDicData[FIELD_ATKSTAR_1]);
            one.atk_star2 = int.Parse(valueDicData[FIELD_ATKSTAR_2]);
            one.atk_star3 = int.Parse(valueDicData[FIELD_ATKSTAR_3]);
            one.atk_star4 = int.Parse(valueDicData[FIELD_ATKSTAR_4]);
            one.atk_star5 = int.Parse(valueDicData[FIELD_ATKSTAR_5]);

            // Rows that share a rank collapse to one entry, and whichever row is enumerated later
            // wins.
            dicTableData[one.rank] = one;
        }

        Debug.LogFormat("Setup: PartnerRankupTable dicTableData.Count={0}", dicTableData.Count);
    }

    public int GetRankupCardCount(int rank, int star)
    {
        // An unknown rank throws KeyNotFoundException instead of returning -1.
        var data = dicTableData[rank];
        switch(star)
        {
            case 1: return data.card_star1;
            case 2: return data.card_star2;
            case 3: return data.card_star3;
            case 4: return data.card_star4;
            case 5: return data.card_star5;
        }
        // Reached for any star outside 1 to 5: star 0 or 6 gives -1, while star 3 gives
        // card_star3.
        return -1;
    }

    public int GetPartnerAtk(int rank, int star)
    {
        var data = dicTableData[rank];
        switch (star)
        {
            case 1: return data.atk_star1;
            case 2: return data.atk_star2;
            case 3: return data.atk_star3;
            case 4: return data.atk_star4;
            case 5: return data.atk_star5;
        }
        return -1;
    }
}
