/*
 * Works as a press-and-hold info button. Pressing sends ActiveWeaponUIInfoWindow with true plus
 * the stored name and description, and releasing sends it with false. isDown blocks repeated show
 * events until release. Without an item nothing is shown, but release still sends the hide event.
 */
using UnityEngine;

public class WeaponEvoItemDesc : MonoBehaviour
{
    private bool hasItem;
    private string itemName = string.Empty;
    private string itemDesc = string.Empty;

    private bool isDown;

    public void Setup(bool p_hasItem, string p_itemName = "", string p_itemDesc = "")
    {
        this.hasItem = p_hasItem;

        this.itemName = p_itemName;
        this.itemDesc = p_itemDesc;
    }

    public void OnBtnPressDown()
    {
        if (!hasItem)
            return;

        if (isDown)
            return;

        isDown = true;

        /***** 執行顯示 *****/
        EventManager.instance.SendEvent(EventManager.EventID.ActiveWeaponUIInfoWindow, true, itemName, itemDesc);
    }

    public void OnBtnPressUp()
    {
        isDown = false;

        /***** 執行關閉 *****/
        EventManager.instance.SendEvent(EventManager.EventID.ActiveWeaponUIInfoWindow, false);
    }
}
