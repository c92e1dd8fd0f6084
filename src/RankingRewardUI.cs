/*
 * Grants a trial's reward list and shows each granted item as a row under content. Setup sets the
 * title and starts StartSetUI, which walks the parallel reward arrays one frame at a time. For
 * each item entry it credits the item, SP or Violet, fills a row cloned from the template and
 * waits for its icon to load. Afterwards it marks today's treasure as opened, asks the bag to
 * refresh and enables the confirm button. Closing reports any SP gained so the home display can
 * update. RankingRankRewardUI overrides the coroutine for rank rewards and shares these fields.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingRewardUI : ZalvanoUIBase {

    private const string RANKING_GET_REWARD_TITLE_TRIAL = "RANKING_GET_REWARD_TITLE_TRIAL";
    protected const string UI_ITEMICON = "ItemIcon/ui_itemicon";

    public Text textTitle;
    public RankingRewardUnit unit;
    public Transform content;
    public Button btnConfirm;

    /// <summary>
    /// Example: a count of 5 shows as "x 5".
    /// </summary>
    protected string formatCountStr = "x {0}";

    private PlatinumTrialRewardData trialRewardData;
    /// <summary>
    /// Holds the count of the most recent sp entry and stays zero when none is granted; it is sent
    /// on close.
    /// </summary>
    protected int updateSp;

    public void Setup(PlatinumTrialRewardData p_trialRewardData) {
        Debug.Log("!! RankingRewardUI Setup ====================");

        textTitle.text = LocalizationManager.instance.GetString(RANKING_GET_REWARD_TITLE_TRIAL, false);
        trialRewardData = p_trialRewardData;
        Timing.RunCoroutine(StartSetUI());
    }

    /// <summary>
    /// Every entry takes at least one frame, including skipped entries of type none.
    /// </summary>
    protected virtual IEnumerator<float> StartSetUI() {
        Dictionary<int, ItemData> dicItemData = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
        for (int i = 0; i < trialRewardData.itemids.Length; ++i) {
            RankingRewardUnit tempUnit = Instantiate(unit);
            DropgroupType drop = trialRewardData.types[i];
            if (drop != DropgroupType.none) {
                if (drop == DropgroupType.item) {
                    bool goNext = false;
                    // The dictionary indexer throws KeyNotFoundException if the reward id is
                    // missing from the item table.
                    ItemData itemData = dicItemData[trialRewardData.itemids[i]];
                    switch (itemData.category) {
                        case ItemCategory.random: {
                            itemData = SeniaPlayerData.instance.GetRandomItemData(itemData.value);
                            SeniaPlayerData.instance.AddItemCount(itemData.id, trialRewardData.counts[i]);
                        } break;
                        case ItemCategory.sp: {
                            updateSp = trialRewardData.counts[i];
                            SeniaPlayerData.instance.SP += updateSp;
                        } break;
                        case ItemCategory.violet: {
                            SeniaPlayerData.instance.Violet += trialRewardData.counts[i];
                        } break;
                        default: {
                            SeniaPlayerData.instance.AddItemCount(itemData.id, trialRewardData.counts[i]);
                        } break;
                    }

                    tempUnit.name = unit.name.ToString() + (i+1).ToString("00");
                    tempUnit.gameObject.SetActive(true);
                    tempUnit.transform.SetParent(content, false);
                    tempUnit.textItemName.text = itemData.name;
                    tempUnit.textItemCount.text = string.Format(formatCountStr, trialRewardData.counts[i]);

                    // The loop continues only once this callback sets goNext. A load that never
                    // calls back leaves the coroutine waiting here.
                    ResourceManager.instance.LoadGameObject<ItemIconUI>(UI_ITEMICON, (icon) => {
                        icon.transform.SetParent(tempUnit.itemPos, false);
                        icon.Setup(itemData, -1, false, true);
                        goNext = true;
                    }, null);
                    while (!goNext) yield return Timing.WaitForOneFrame;
                }
            }

            yield return Timing.WaitForOneFrame;
        }

        // Set only after all entries are granted, right before the bag refresh.
        SeniaPlayerData.instance.AlreadyOpenTodayTreasure = true;
        EventManager.instance.SendEvent(EventManager.EventID.UpdateBag);

        yield return Timing.WaitForOneFrame;

        btnConfirm.interactable = true;

        TipManager.instance.CheckCharacterLvTip();
    }

    /// <summary>
    /// The SP event is sent after the base close and only when SP was granted.
    /// </summary>
    public override void OnClickCloseBtn() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
        if (updateSp > 0) {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiHomeTopOfflineRewardUpdateSp, updateSp);
        }
    }
}
