/*
 * One bag slot, set up either as an equipped weapon or as an item with a count. Each Setup loads
 * an icon prefab through ResourceManager, parents it under the slot in the load callback and then
 * removes the placeholder Image. The weapon setup also fills a text line chosen by WeaponInfoType.
 * A click opens the weapon UI or the item info UI, or sends AddSpace when the slot was locked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BagUIItem : MonoBehaviour
{
    private const string SOUNDFX_BTN_SOUND_CLICK    = "btn_click";
    private const string WEAPONICON_S2              = "WeaponIcon_S/ui_weaponicon_S2";
    private const string UI_ITEMICON                = "ItemIcon/ui_itemicon";
    
    public Image        image;
    public Sprite       bglock;
    public GameObject   weaponInfo;
    public Text         textWeaponInfo;

    private BagEquipData            equipData;
    private int                     itemID;
    private int                     itemCount;
    private bool                    isDismantlingMode;
    private bool                    islock = false;
    
    public void Setup(BagEquipData data, bool isDismantlingMode, BagUI.WeaponInfoType weaponInfoType)
    {
        equipData               = data;
        this.isDismantlingMode  = isDismantlingMode;
        // The info line is shown for weapons and hidden for items.
        weaponInfo.SetActive(true);
        UpdateWeaponInfo(weaponInfoType);
        
        StartCreateWeaponIcon();
    }

    public void Setup(int itemID, int itemCount)
    {
        this.itemID     = itemID;
        this.itemCount  = itemCount;
        weaponInfo.SetActive(false);
        
        StartCreateItemIcon();
    }

    public void Setup(ItemData itemData, int itemCount)
    {
        // Forwards only the id; the item data is looked up again from the item table once the icon
        // loads.
        Setup(itemData.id, itemCount);
    }

    private void StartCreateWeaponIcon()
    {
        ResourceManager.instance.LoadGameObject<WeaponIconUI>(WEAPONICON_S2, icon => {
            // Passing false keeps the icon's local layout instead of its world position.
            icon.transform.SetParent(transform, false);
            icon.Setup(equipData.weaponData, equipData.zalvanoEquipData.level, true, false, false, true);
            
            // Once the icon is in place the placeholder Image component is removed and the field
            // cleared.
            Destroy(image);
            image = null;
        });
    }

    private void StartCreateItemIcon()
    {
        ResourceManager.instance.LoadGameObject<ItemIconUI>(UI_ITEMICON, icon => {
            icon.transform.SetParent(transform, false);

            var itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item");
            Dictionary<int, ItemData> dicItemData = itemTable.dicTableData;
            // itemID must be a key of the loaded item table, or the dictionary indexer throws.
            icon.Setup(dicItemData[itemID], itemCount, true, true);
            
            Destroy(image);
            image = null;
        });
    }

    public void DisableWeaponInfo(bool setLock = false)
    {
        weaponInfo.SetActive(false);
        // Locking marks the slot and swaps in the lock sprite; the flag is what later makes a
        // click send AddSpace.
        if (setLock) 
        {
            islock = true;
            image.sprite = bglock;
        }
    }

    public void UpdateWeaponInfo(BagUI.WeaponInfoType weaponInfoType)
    {
        // Item slots have no equipData, so their text is left as is.
        if (equipData == null) return;
        
        // ATK shows the weapon's attack, RANK shows the weapon data's limitLv, and any other type
        // shows the equipped level.
        switch (weaponInfoType)
        {
            case BagUI.WeaponInfoType.ATK:
                textWeaponInfo.text = "攻击 " + equipData.weaponAtk;
                break;
            case BagUI.WeaponInfoType.RANK:
                textWeaponInfo.text = "等级 " + equipData.weaponData.limitLv;
                break;
            default:
                textWeaponInfo.text = "等级 " + equipData.zalvanoEquipData.level;
                break;
        }
    }
    
    public void OnItemClick()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        // Checks run in order: a weapon wins, then an item with a nonzero id, then a locked slot;
        // an empty unlocked slot only plays the click sound.
        if (equipData != null)
        {
            UIManager.instance.OpenUI<WeaponUI>("UI/ui_weapon", ui => {
                // The uid is read inside the callback, when the weapon UI has been opened.
                var uid = equipData.zalvanoEquipData.uid;
                ui.Setup(uid, isDismantlingMode);
            }, UIManager.TransferEffect.FADE, false);
        }
        else if (itemID != 0)
        {
            UIManager.instance.OpenUI<WeaponItemInfoUI>("UI/ui_weapon_item_info", ui => {
                ui.Setup(itemID);
            }, UIManager.TransferEffect.FADE, false);            
        }
        else if(islock)
        {
            EventManager.instance.SendEvent(EventManager.EventID.AddSpace);
        }
    }
}
