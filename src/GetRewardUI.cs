using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reward popup ("UI/ui_get_reward"): an icon for each weapon, and for each item with its count.
/// </summary>
public class GetRewardUI : ZalvanoUIBase
{
    private const string UI_WEAPONICON_S = "WeaponIcon_S/ui_weaponicon_S2";
    private const string UI_ITEMICON = "ItemIcon/ui_itemicon";

    public Transform content;

    public void Setup(List<WeaponData> listWeaponData, List<RewardItemData> listItemData)
    {
        // Either list may be null when the reward holds no entry of that kind.
        if (listWeaponData != null)
        {
            foreach (WeaponData weaponData in listWeaponData)
            {
                LoadGameObject<WeaponIconUI>(UI_WEAPONICON_S, (WeaponIconUI icon) =>
                {
                    icon.transform.SetParent(content, false);
                    icon.Setup(weaponData, 1, false, true);
                });
            }
        }

        if (listItemData != null)
        {
            foreach (RewardItemData rewardItemData in listItemData)
            {
                LoadGameObject<ItemIconUI>(UI_ITEMICON, (ItemIconUI icon) =>
                {
                    icon.transform.SetParent(content, false);
                    icon.Setup(rewardItemData.itemData, rewardItemData.count, true);
                });
            }
        }
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }
}
