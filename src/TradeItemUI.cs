/*
 * Shows one exchange entry: the item or weapon to receive, plus up to three cost items, each with
 * a held/required count colored by whether the player has enough. Setup loads the weapon and item
 * tables, fills the target icon and the counts, and then activates the entry. Clicking opens a
 * cost dialog. If every cost is met, confirming grants the reward, deducts the item costs,
 * refreshes the counts of all entries through the owner's callback, saves, and opens the reward
 * UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class TradeItemUI : MonoBehaviour
{
    public WeaponIconUI targetWeaponIconUI = null;

    public ItemIconUI targetItemIconUI = null;

    public DescriptionItemIconUI[] listItemIconUI = null;

    public Text[] listTextCount;

    private const string FORMAT_COUNT = "<color=#ffdd7f>{0}</color>/{1}";

	private const string FORMAT_COUNT_NO_ITEM = "<color=#FF96BAFF>{0}</color>/{1}";

    private const string FORMAT_ITEMNAME = "<color=#ffdd7f>{0}</color>";

    private Dictionary<int, WeaponData> weaponTable = null;

    /// <summary>
    /// Static, so every instance shares one item table, and each Setup reassigns it from the loaded
    /// table.
    /// </summary>
    private static Dictionary<int, ItemData> itemTable = null;

	private ExchangeData exchangeData = null;

    /// <summary>
    /// Callback supplied by the owning list and invoked after a trade so that every entry
    /// recomputes its counts.
    /// </summary>
    private TradeUI.UpdateTrandeItemCount updateTrandeItem = null;


    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

	public void Setup(ExchangeData data, TradeUI.UpdateTrandeItemCount updateTrandeItem)
    {
        this.weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
        TradeItemUI.itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;

        this.exchangeData = data;
        this.updateTrandeItem = updateTrandeItem;

        // An unknown type logs an error and returns before UpdateCount and the SetActive(true)
        // call.
        switch (this.exchangeData.type)
        {
            case ExchangeType.weapon:
                this.targetWeaponIconUI.Setup(this.weaponTable[this.exchangeData.itemid]);
                this.targetWeaponIconUI.gameObject.SetActive(true);
                break;
            case ExchangeType.item:
                this.targetItemIconUI.Setup(TradeItemUI.itemTable[this.exchangeData.itemid]);
                this.targetItemIconUI.gameObject.SetActive(true);
                break;
            default:
                Debug.LogError("可交換道具類型錯誤: type=" + this.exchangeData.type);
                return;
        }

        UpdateCount();

        this.gameObject.SetActive(true);
    }

    private void SetupItemIcon(int index, ExchangeType type, int itemid, int count)
    {
        // A cost slot is unused when its type is none or its id or count is -1, and its icon and
        // text are then left untouched.
        if (type == ExchangeType.none || itemid == -1 || count == -1)
        {
            return;
        }

        ItemData itemData = TradeItemUI.itemTable[itemid];
        int itemCount = SeniaPlayerData.instance.GetItemCount(itemid);
        listItemIconUI[index].Setup(itemData);

        Text textCount = listTextCount[index];
        // For example, holding 3 against a cost of 5 uses the no-item format and shows 3/5, while
        // holding 5 or more uses the normal format.
        if (itemCount >= count)
        {
            textCount.text = string.Format(FORMAT_COUNT, itemCount, count);
        }
        else
        {
            textCount.text = string.Format(FORMAT_COUNT_NO_ITEM, itemCount, count);
        }

        textCount.gameObject.SetActive(true);
    }

    private bool CheckEnoughItem(ExchangeType type, int itemid, int count)
    {
        GGManager.Log("TradeItemUI itemid：" + itemid);
        // A slot of type none always passes, whatever its id or count.
        if (type == ExchangeType.none)
        {
            return true;
        }

        int itemCount = SeniaPlayerData.instance.GetItemCount(itemid);
        if (itemCount < count)
        {
            return false;
        }

        return true;
    }

    private void SubItemCount(int index, ExchangeType type, int itemid, int count)
    {
        // Only item-type costs are deducted. Afterwards the text shows the remaining count against
        // the same requirement: 7 held with a cost of 5 becomes 2, shown as 2/5 in the no-item
        // format.
        if (type == ExchangeType.item)
        {
            SeniaPlayerData.instance.AddItemCount(itemid, -count);

            int itemCount = SeniaPlayerData.instance.GetItemCount(itemid);
            Text textCount = listTextCount[index];
            if (itemCount >= count)
            {
                textCount.text = string.Format(FORMAT_COUNT, itemCount, count);
            }
            else
            {
                textCount.text = string.Format(FORMAT_COUNT_NO_ITEM, itemCount, count);
            }
        }
    }

    public void OnClickItem()
    {
		GGManager.Log("TradeItemUI OnClickItem");

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", delegate (CommonCostInfoUI ui)
        {
            // All three cost slots must pass. Otherwise the dialog only shows a not-enough message
            // with no callbacks.
            if (this.CheckEnoughItem(this.exchangeData.type1, this.exchangeData.itemid1, this.exchangeData.count1)
                && this.CheckEnoughItem(this.exchangeData.type2, this.exchangeData.itemid2, this.exchangeData.count2)
                && this.CheckEnoughItem(this.exchangeData.type3, this.exchangeData.itemid3, this.exchangeData.count3))
            {
                string name = null;
                switch (this.exchangeData.type)
                {
                    case ExchangeType.weapon:
                        name = this.weaponTable[this.exchangeData.itemid].name;
                        break;
                    case ExchangeType.item:
                        name = TradeItemUI.itemTable[this.exchangeData.itemid].name;
                        break;
                    default:
                        Debug.LogError("可交換道具類型錯誤: type=" + this.exchangeData.type);
                        return;
                }

                string message1 = string.Format(FORMAT_ITEMNAME, name);
                string message2 = LocalizationManager.instance.GetString("UI_TRADE_CONFIRM");

                ui.playSound = false;
                ui.Setup(message1, message2, delegate
                {
                    List<WeaponData> listWeaponData = null;
                    List<RewardItemData> listItemData = null;

                    switch (this.exchangeData.type)
                    {
                        case ExchangeType.item:
                            ItemData itemData = TradeItemUI.itemTable[this.exchangeData.itemid];
                            // A random-category item is replaced by the item that
                            // GetRandomItemData returns for the item's value, and that item's id
                            // receives the count and appears in the reward.
                            if (itemData.category == ItemCategory.random)
                            {
                                itemData = SeniaPlayerData.instance.GetRandomItemData(itemData.value);
                            }
                            SeniaPlayerData.instance.AddItemCount(itemData.id, this.exchangeData.count);
                            listItemData = new List<RewardItemData>();
                            listItemData.Add(new RewardItemData(itemData, this.exchangeData.count));
                            break;
                        case ExchangeType.weapon:
                            // Adds the weapon count times, but the reward list holds a single
                            // entry for it.
                            for (int j = 0; j < this.exchangeData.count; j++)
                            {
                                SeniaPlayerData.instance.AddWeapon(this.exchangeData.itemid);
                            }
                            listWeaponData = new List<WeaponData>();
                            listWeaponData.Add(this.weaponTable[this.exchangeData.itemid]);
                            break;
                        default:
                            Debug.LogError("可交換道具類型錯誤: type=" + this.exchangeData.type);
                            return;
                    }

                    // Costs are deducted only after the reward is granted, and the default branch
                    // above returns before any deduction.
                    this.SubItemCount(0, this.exchangeData.type1, this.exchangeData.itemid1, this.exchangeData.count1);
                    this.SubItemCount(1, this.exchangeData.type2, this.exchangeData.itemid2, this.exchangeData.count2);
                    this.SubItemCount(2, this.exchangeData.type3, this.exchangeData.itemid3, this.exchangeData.count3);

                    // Refreshes the counts of every entry in the owning list, not just this one.
                    this.updateTrandeItem();

                    // Saves after both the reward and the deductions have been applied.
                    SeniaPlayerData.SaveToPlayerPrefs(false);

                    // Only one of the two lists is non-null, matching the exchange type.
                    UIManager.instance.OpenUI<GetRewardUI>("UI/ui_get_reward", delegate (GetRewardUI getRewardUI)
                    {
                        getRewardUI.Setup(listWeaponData, listItemData);
                    }, UIManager.TransferEffect.FADE);
                }, delegate
                {
                });
            }
            else
            {
                ui.Setup(LocalizationManager.instance.GetString("UI_TRADE_NO_ITEM"), null, null, null);
            }
        }, UIManager.TransferEffect.FADE);
    }

    /// <summary>
    /// Rebuilds the three cost slots from the player's current counts. Setup calls it, and so does
    /// the owning list after any trade.
    /// </summary>
    public void UpdateCount()
    {
        this.SetupItemIcon(0, this.exchangeData.type1, this.exchangeData.itemid1, this.exchangeData.count1);
        this.SetupItemIcon(1, this.exchangeData.type2, this.exchangeData.itemid2, this.exchangeData.count2);
        this.SetupItemIcon(2, this.exchangeData.type3, this.exchangeData.itemid3, this.exchangeData.count3);
    }
}
