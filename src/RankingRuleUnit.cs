/*
 * Fills one row of a ranking reward list with a trophy name, a localized rank label, a trophy icon
 * and up to three reward item icons with counts. Setup stores the reward data and then calls
 * LoadTrophy and LoadRewards, which both read that stored data, so Setup has to run before either
 * of them is called on its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingRuleUnit : MonoBehaviour {
    private readonly string L10N_UI_RANKING_FINAL_RANK = "UI_RANKING_FINAL_RANK";

    private RankRewardData rankRewardData;

    public Text textRank;
    public Text textTrophyName;
    public Transform trophyPos;
    public Transform[] imgRewardPos = new Transform[3];
    public Text[] textRewardCount = new Text[3];

    public void Setup(string trophyName, RankRewardData p_rankRewardData) {

        textTrophyName.text = trophyName;

        rankRewardData = p_rankRewardData;

        string rank = string.Empty;

        // A single rank shows as one number, for example 3. A range like rankMin 4 and rankMax 10
        // shows as "4~10".
        if(rankRewardData.rankMin == rankRewardData.rankMax) {
            rank = rankRewardData.rankMax.ToString();
        }
        else {
            rank = string.Format("{0}~{1}", rankRewardData.rankMin, rankRewardData.rankMax);
        }

        // The localized string is used as a format pattern, and the rank text fills its {0} slot.
        textRank.text = string.Format( LocalizationManager.instance.GetString(L10N_UI_RANKING_FINAL_RANK), rank );

        LoadTrophy();
        LoadRewards();
    }

    public void LoadTrophy() {
        // The icon is instantiated inside the load callback, so the trophy can appear after Setup
        // has returned.
        ResourceManager.instance.Load("RankingIcon/" + rankRewardData.icon, (Object obj) => {

            GameObject trophyObj = Instantiate(obj) as GameObject;

            trophyObj.transform.SetParent( trophyPos.transform, false );

        });
    }

    public void LoadRewards() {

        int i = 0;

        Dictionary<int, ItemData> dicItemTable = TableManager.instance.GetLoadedTable<ItemTable>( (int)TableManager.TableID.item ).dicTableData;

        string countText = "x {0}";

        // Slot index i selects the matching entries in imgRewardPos, textRewardCount and counts.
        for(i = 0; i < rankRewardData.itemids.Length; i++) {

            // An id of -1 marks an empty slot, so that slot's count text and icon are left
            // unchanged.
            if(rankRewardData.itemids[i] != -1) {
                Transform targetTransform = imgRewardPos[i];
                ItemData itemData = dicItemTable[ rankRewardData.itemids[i] ];

                textRewardCount[i].text = string.Format( countText, rankRewardData.counts[i].ToString() );

                // Any category at or above material counts as material, and those icons are shrunk
                // to 0.7 scale further down.
                bool isMateiral = (int)itemData.category < (int)ItemData.Category.material ? false : true;

                GameObject iconObj = new GameObject("item" + i.ToString() );
                iconObj.transform.SetParent( targetTransform, false );
                DescriptionItemIconUI iconUI = iconObj.AddComponent<DescriptionItemIconUI>();
                iconUI.Setup( itemData, -1, true, false );

                if(isMateiral) {
                    iconObj.transform.localScale = new Vector2(0.7f, 0.7f );
                }
            }

        }

    }



}
