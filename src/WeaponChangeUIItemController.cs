/*
 * Feeds the rows built by WeaponChangeUI into the items of the attached ZalvanoInfiniteScroll.
 * WeaponChangeUI sets the row count and itself through the write-only properties. OnPostSetupItems
 * then subscribes OnUpdateItem to the scroller and sizes the content to fit all rows. OnUpdateItem
 * hides items outside the row range and configures the others from the matching
 * WeaponChangeUnitData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;


[RequireComponent(typeof(ZalvanoInfiniteScroll))]
public class WeaponChangeUIItemController : UIBehaviour, IInfiniteScrollSetup
{
    //***** public 變數 *****
    public int max
    {
        set { _max = value; }
    }

    public WeaponChangeUI weaponChangeUI
    {
        set { _weaponChangeUI = value; }
    }

    //***** private 變數 *****
    int _max;
    WeaponChangeUI _weaponChangeUI;


    //***** public 函式 *****
    public void OnPostSetupItems()
    {
        //***原本自己的內建語法
        ZalvanoInfiniteScroll scroller = this.GetComponent<ZalvanoInfiniteScroll>();
        scroller.onUpdateItem.AddListener(OnUpdateItem);

        ScrollRect scrollRect = GetComponentInChildren<ScrollRect>();
        scrollRect.movementType = ScrollRect.MovementType.Elastic;
        Vector2 content_sizeDelta = scrollRect.content.sizeDelta;
        // Content height is itemScale × row count, for example 120 × 8 = 960, so the scroll range
        // covers every row.
        content_sizeDelta.y = scroller.itemScale * _max;
        scrollRect.content.sizeDelta = content_sizeDelta;
    }

    /// <summary>
    /// Raises the update item event.
    /// </summary>
    /// <param name="itemCount">Item count.</param>
    /// <param name="obj">Object.</param>
    public void OnUpdateItem(int itemCount, GameObject obj)
    {
        // Indices outside 0 to max-1 are hidden. With 5 rows, item index 5 is hidden when scrolled
        // past the end.
        if (itemCount < 0 || itemCount >= _max)
        {
            obj.SetActive(false);
        }
        else
        {
            obj.SetActive(true);
        }

        if (itemCount >= 0 && itemCount < _max)
        {
            WeaponChangeUIScrollItem item = obj.GetComponent<WeaponChangeUIScrollItem>();

            WeaponChangeUnitData data = _weaponChangeUI.GetWeaponChangeUnitData(itemCount);

            // The row stores its type as an int, and it is cast back to EquipBtnType here.
            item.Setup(data.zalvanoEquipData, data.slotIIndex, data.currentSlotIndex, data.currentWeaponAtk, (WeaponChangeUIScrollItem.EquipBtnType)data.type);

        }

    }

}
