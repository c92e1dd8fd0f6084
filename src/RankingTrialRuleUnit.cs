/*
 * Shows one trial reward tier: its localized name, an icon loaded from the RankingTreasure folder,
 * and an item icon with a count for each reward slot. Setup stores the reward record and then
 * calls LoadRewards, which reads that record. For this reason, LoadRewards must not run before
 * Setup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingTrialRuleUnit : MonoBehaviour
{
    PlatinumTrialRewardData trialRewardData;
    public Text textTreasureName;
    public Image imageTreasure;
    /// <summary>
    /// Slot i here matches itemids[i] and counts[i], so the reward record must not have more
    /// entries than these arrays hold.
    /// </summary>
    public Transform[] imgRewardPos = new Transform[3];
    public Text[] textRewardCount = new Text[3];
    readonly string PATH_TREASURE_TITLE = "RankingTreasure/";

    public void Setup(PlatinumTrialRewardData p_trialRewardData)
    {
        trialRewardData = p_trialRewardData;

        textTreasureName.text = LocalizationManager.instance.GetString(trialRewardData.name);

        ResourceManager.instance.Load(PATH_TREASURE_TITLE + trialRewardData.icon, (obj) =>
        {
            // A null load result leaves the image as it was.
            if (obj != null)
            {
                Texture2D tex = obj as Texture2D;
                imageTreasure.sprite = Sprite.Create(tex,
                                                     new Rect(0, 0, tex.width, tex.height),
                                                     Vector2.zero);
                imageTreasure.color = Color.white;
            }
        });

        LoadRewards();
    }

    public void LoadRewards()
    {
        int idx = 0;
        Dictionary<int, ItemData> itemDictionary
            = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;

        string str_presentCount = "x {0}";
        for (idx = 0; idx < trialRewardData.itemids.Length; idx++)
        {
            // An id of -1 marks an empty slot, and its count text and icon are left untouched.
            if (trialRewardData.itemids[idx] == -1) continue;

            Transform parent = imgRewardPos[idx];
            // The dictionary indexer throws KeyNotFoundException if the item id is not in the item
            // table.
            ItemData itemData = itemDictionary[trialRewardData.itemids[idx]];
            textRewardCount[idx].text
                 = string.Format(str_presentCount, trialRewardData.counts[idx].ToString());

            // Items with a category value of 7 or higher are drawn at 0.7 scale inside their slot.
            bool isSmall = (int)itemData.category >= 7 ? true : false;

            GameObject go = new GameObject("item" + idx.ToString());
            // The icon object is parented with worldPositionStays false, so it takes the slot's
            // local position.
            go.transform.SetParent(parent, false);

            DescriptionItemIconUI itemUI = go.AddComponent<DescriptionItemIconUI>();
            itemUI.Setup(itemData, -1, true, false);

            if (isSmall)
            {
                go.transform.localScale = new Vector2(0.7f, 0.7f);
            }
        }
    }
}
