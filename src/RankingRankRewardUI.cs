/*
 * Grants and lists the rewards for a rank placement, reusing the row layout, count format and
 * close handling of RankingRewardUI. Setup puts the rank into a localized title and starts the
 * overridden coroutine. The coroutine credits each item entry to the player and adds a row with
 * its icon, one frame at a time. Unlike the trial version, it leaves AlreadyOpenTodayTreasure
 * untouched.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingRankRewardUI : RankingRewardUI {

    private const string RANKING_GET_REWARD_TITLE_RANK = "RANKING_GET_REWARD_TITLE_RANK";

    private RankRewardData rankRewardData;

    public void Setup(int rank, RankRewardData p_rankRewardData) {
        Debug.Log("!! RankingRankRewardUI Setup ====================");

        textTitle.text = string.Format(LocalizationManager.instance.GetString(RANKING_GET_REWARD_TITLE_RANK), rank);
        rankRewardData = p_rankRewardData;
        Timing.RunCoroutine(StartSetUI());
    }

    /// <summary>
    /// itemids, types and counts are read at the same index, so types and counts must be at least
    /// as long as itemids. An item id missing from the item table throws.
    /// </summary>
    protected override IEnumerator<float> StartSetUI() {
        Dictionary<int, ItemData> dicItemData = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
        for (int i = 0; i < rankRewardData.itemids.Length; ++i) {
            RankingRewardUnit tempUnit = Instantiate(unit);
            DropgroupType drop = rankRewardData.types[i];
            if (drop != DropgroupType.none) {
                if (drop == DropgroupType.item) {
                    bool goNext = false;
                    ItemData itemData = dicItemData[rankRewardData.itemids[i]];
                    switch (itemData.category) {
                        case ItemCategory.random: {
                            // A random item is replaced by the drawn item, so the row shows what
                            // was actually granted.
                            itemData = SeniaPlayerData.instance.GetRandomItemData(itemData.value);
                            SeniaPlayerData.instance.AddItemCount(itemData.id, rankRewardData.counts[i]);
                        } break;
                        case ItemCategory.sp: {
                            // updateSp keeps only the last sp entry's count; the base close
                            // handler reports it.
                            updateSp = rankRewardData.counts[i];
                            SeniaPlayerData.instance.SP += updateSp;
                        } break;
                        case ItemCategory.violet: {
                            SeniaPlayerData.instance.Violet += rankRewardData.counts[i];
                        } break;
                        default: {
                            SeniaPlayerData.instance.AddItemCount(itemData.id, rankRewardData.counts[i]);
                        } break;
                    }

                    // Example: the first entry is named with the template name plus "01".
                    tempUnit.name = unit.name.ToString() + (i+1).ToString("00");
                    tempUnit.gameObject.SetActive(true);
                    tempUnit.transform.SetParent(content, false);
                    tempUnit.textItemName.text = itemData.name;
                    tempUnit.textItemCount.text = string.Format(formatCountStr, rankRewardData.counts[i]);

                    // The coroutine waits frame by frame until this callback sets goNext, so icons
                    // load one at a time in order.
                    ResourceManager.instance.LoadGameObject<ItemIconUI>("ItemIcon/ui_itemicon", (icon) => {
                        icon.transform.SetParent(tempUnit.itemPos, false);
                        icon.Setup(itemData, -1, false, true);
                        goNext = true;
                    }, null);
                    while (!goNext) yield return Timing.WaitForOneFrame;
                }
            }

            yield return Timing.WaitForOneFrame;
        }

        EventManager.instance.SendEvent(EventManager.EventID.UpdateBag);

        yield return Timing.WaitForOneFrame;

        // Enabled only after every entry has been processed and the bag update sent.
        btnConfirm.interactable = true;

        TipManager.instance.CheckCharacterLvTip();
    }
}
